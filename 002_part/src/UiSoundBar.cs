/*
 * A persistent volume screen. Whoever opens it sets the static mPrevScript first and then enables
 * it. The slider writes the global channel volume directly, and the back button sets mClickDone so
 * that the next OnGUI pass disables this bar and re-enables the previous script. mMaskSet makes
 * Update apply the mask and disable clickables once per opening.
 */
using UnityEngine;

public class UiSoundBar : UiInterface
{
    private Rect mSliderRect;
    private Rect mButtonRect;
    public GUISkin _SoundSkin;
    public static UiInterface mPrevScript;
    private bool mClickDone;
    public Texture2D _BGMask;
    private bool mMaskSet;

    public UiSoundBar() {
    }
    
    public override void Start()
    {
        base.Start();
        // The slider and its back button below it, placed at the interface's position.
        mSliderRect = new Rect(_Pos.x + 170, _Pos.y + 220, 300, 30);
        mButtonRect = new Rect(_Pos.x + 270, _Pos.y + 300, 100, 50);
        // Starts disabled, so it only draws after an opener enables it.
        enabled = false;
    }

    public override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }
    
    public override void OnGUI()
    {
        base.OnGUI();

        if(mClickDone)
        {
            if (mPrevScript != null)
            {
                enabled = false;
                mPrevScript.enabled = true;
                // The exclusive mask is handed back only when returning to the pause menu.
                if(mPrevScript.name == "PfUiPauseMenu")
                {
                    UiInterface.SetExclusive(mPrevScript, _BGMask);
                }
                mPrevScript = null;
                // Clearing mMaskSet lets the next opening apply the mask again.
                mMaskSet = false;
            }
            mClickDone = false;
        }

        Rect labelRect = new Rect(mSliderRect.x + 100, mSliderRect.y - 60, mSliderRect.width, mSliderRect.height);
        GUI.Label(labelRect, "Volume", _SoundSkin.GetStyle("Label"));

        GUIStyle thumbStyle = _SoundSkin.GetStyle("HorizontalSliderThumb");
        // The thumb is sized 30 by 30 to match the 30-pixel-high slider track.
        thumbStyle.fixedWidth = 30;
        thumbStyle.fixedHeight = 30;

        GUIStyle scaleStyle = _SoundSkin.GetStyle("HorizontalSlider");
        scaleStyle.fixedHeight = 30;
        SnChannel.pGlobalVolume = GUI.HorizontalSlider(mSliderRect, SnChannel.pGlobalVolume, 0f, 1f, scaleStyle, thumbStyle);

        // go back
        if (GUI.Button(mButtonRect, "", _SoundSkin.GetStyle("Button")))
        {
            mClickDone = true;
        }
    }
    

    public override void Update()
    {
        if(!mMaskSet)
        {
            // Relies on mPrevScript being set before this bar is enabled.
            if (mPrevScript.name == "PfUiPauseMenu")
            {
                UiInterface.SetExclusive(this, _BGMask);
            }
            ObClickable.pGlobalActive = false;
            mMaskSet = true;
        }
        if(mMaskSet)
        {
            base.Update();
        }
    }
}
