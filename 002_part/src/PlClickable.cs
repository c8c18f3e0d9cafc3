using UnityEngine;

public class PlClickable : ObClickable
{
    public string _Pool = "VO_Pool";
    public AudioClip _FailedDlg;
    public int       _Priority = 0;

    public override void OnMouseUp()
    {
        if (!mMouseOver)
            return;
        // Ignores the release if a UI click was already handled this frame.
        if (UiInterface.mClickProcessedFrame == Time.frameCount)
            return;
        if (_UseGlobalActive && !pGlobalActive ||   // Make sure the object and global actives are true
             !_Active)
            return;

        // With no object named "Pet" in the scene the failure line plays instead of the normal
        // click action.
        if (GameObject.Find("Pet") == null) //check to see if there is no pet
        {
            SnChannel.Play(_FailedDlg, _Pool, _Priority, true, null);
        }
        else
        {
            base.OnMouseUp();
        }

    }
}
