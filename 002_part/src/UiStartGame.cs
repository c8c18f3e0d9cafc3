/*
 * Waits for A, or the a key in the editor, then switches from the start camera to the game menu
 * camera, disables itself and shows the player choice menu.
 */
using UnityEngine;

public class UiStartGame : UiInterface
{
    public Camera _StartCamera;

    public Camera _GameMenuCamera;


    public UiStartGame() {
    }
    
    public override void OnGUI()
    {
        base.OnGUI();
        if (WiiInput.GetControllerState(0).GetButtonUp(WiiButton.ButtonA) ||
            (Application.isEditor && Input.GetKeyUp("a")))
        {
            _GameMenuCamera.enabled = true;
            _StartCamera.enabled = false;
            this.enabled = false;

            UiInterface.MarkInputProcessed();
            UiPlayerChoiceMenu.Show();
        }
    }

}
