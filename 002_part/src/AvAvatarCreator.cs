/*
 * Sets up the avatar-editing scene and later leaves it. Awake shows the shared AvAvatar object if
 * its AvAvatarProperties allow changes; otherwise it activates _LocalAvatar. It places the chosen
 * avatar at the start marker and publishes it and this script through static fields, so menus can
 * reach both. Start plays the idle animation, music and a tutorial. End deactivates the local
 * avatar, releases part assets and loads the exit scene or the previous level. The static wrappers
 * do nothing until an instance has run Awake.
 */
using UnityEngine;

public class AvAvatarCreator : MonoBehaviour
{
    public string _ExitToScene = "";
    public string _ReturnMarker = "";
    
    /// <summary>
    /// The avatar being edited. It stays null when the shared avatar is not modifiable and no
    /// _LocalAvatar is assigned, so every user checks for null.
    /// </summary>
    public static GameObject mInstance;
    public static AvAvatarCreator mScript;

    public static GUISkin mDebugSkin;

    public SnSound _BackgroundMusic;

    public TextAsset _TutorialTextAsset;
    public Transform _AvatarStartMarker;
    public GameObject _LocalAvatar;
    public GUISkin _DebugSkin;

    /// <summary>
    /// True only after Awake activated _LocalAvatar. It tells Start to skip activating the shared
    /// avatar and tells End to deactivate the local one.
    /// </summary>
    private bool mLocalAvatarInUse;

    
    static public TextAsset GetTutorialTable()
    {
        if(mScript)
            return mScript._TutorialTextAsset;
        
        return null;
    }

    static public void PlayAnimation(string inAnimName)
    {
        if(mScript)
            mScript.PlayAnim(inAnimName);
    }

    static public void EndScene()
    {
        if(mScript)
            mScript.End();
    }

    void Awake()
    {
        AvAvatar.Init();

        // Cleared first so a value left over from an earlier scene is never reused.
        mInstance = null;

        GameObject obj = AvAvatar.pObject;

        AvAvatarProperties props = (AvAvatarProperties)obj.GetComponent(typeof(AvAvatarProperties));

        // A missing AvAvatarProperties component is treated the same as a non-modifiable avatar.
        if (props == null || !props._Modifiable)
        {
            if (_LocalAvatar != null)
            {
                mLocalAvatarInUse = true;
                _LocalAvatar.transform.position = _AvatarStartMarker.transform.position;
                _LocalAvatar.transform.rotation = _AvatarStartMarker.transform.rotation;
                _LocalAvatar.SetActiveRecursively(true);
                mInstance = _LocalAvatar;
            }
        }
        else
        {
            mInstance = obj;
        }

        // Applies to both branches, so for the local avatar it repeats the placement just done.
        if (_AvatarStartMarker != null && mInstance != null)
        {
            mInstance.transform.position = _AvatarStartMarker.transform.position;
            mInstance.transform.rotation = _AvatarStartMarker.transform.rotation;
        }

        mScript = this;

        mDebugSkin = _DebugSkin;
    }

    void Start()
    {
        // A player with no previous save always leaves to the opening cut scene, overriding any
        // configured _ExitToScene.
        if (AvatarData.pInitializedFromPreviousSave == false)
            _ExitToScene = "CutScene_Opening";

        RsResourceManager.DestroyLoadScreen();

        if (mInstance != null)
        {
            if (!mLocalAvatarInUse)
            {
                AvAvatar.SetActive(true);
                AvAvatar.pState = AvAvatarState.IDLE;
            }
            PlayAnim("Idle");
        }

        AvatarData.SetDontDestroyOnBundles(false);

        if(_BackgroundMusic != null)
        {
            _BackgroundMusic.Play();
        }

        // The revisit tutorial is tried only when the first-time tutorial does not start.
        if (_TutorialTextAsset != null && !TutorialManager.StartTutorial(_TutorialTextAsset, "tnAVFirstTime", true, 12))
        {
            TutorialManager.StartTutorial(_TutorialTextAsset, "tnAVRevisit", false, 12);
        }
    }

    void End()
    {
        if (mLocalAvatarInUse)
        {
            mLocalAvatarInUse = false;
            _LocalAvatar.SetActiveRecursively(false);
        }

        // An empty marker leaves AvAvatar.pStartLocation unchanged.
        if (_ReturnMarker != "")
        {
            AvAvatar.pStartLocation = _ReturnMarker;
        }

        TutorialManager.StopTutorials();
        AvPartAssets.Release();
        // Sets back to true the flag that Start set to false while editing.
        AvatarData.SetDontDestroyOnBundles(true);

        // An empty _ExitToScene sends the player back to RsResourceManager.pLastLevel.
        if (_ExitToScene != "")
        {
            RsResourceManager.LoadLevel(_ExitToScene);
        }
        else
        {
            RsResourceManager.LoadLevel(RsResourceManager.pLastLevel);
        }
    }

    public void PlayAnim(string inAnimName)
    {
        if (mInstance != null)
        {
            // Loops with no crossfade. BroadcastMessage reaches every component under the avatar
            // that has an Animate method, and no receiver is required.
            AvAvatarAnimation anim = new AvAvatarAnimation(inAnimName);

            anim.mWrapMode = WrapMode.Loop;
            anim.mFadeLength = 0.0f;

            mInstance.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);
        }
    }
}
