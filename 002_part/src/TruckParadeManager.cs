/*
 * Runs the truck parade. Enabling this component seats the avatar in the truck, hides the pet and
 * turns on TruckParade driving, the UI, the first camera, music and the tutorial. StopParade
 * undoes all of it and checks the Parade task. UiTruckParade receives references to this manager
 * and the TruckParade component here, and StopParade clears them. CycleCameras steps through
 * _Cameras.
 */
using UnityEngine;

public class TruckParadeManager : MonoBehaviour
{   
    public GameObject _Truck;
    public GameObject[] _Cameras;
    public GameObject _AvatarExitMarker;
    public AudioClip _BackgroundMusic;
    public Transform _TruckJointTransform;
    public Vector3 _AvatarToTruckJointOffset;
    public TextAsset _TutorialTextAsset;
    
    //=== private members  ===//
    UiTruckParade mUI;
    TruckParade mTruckParadeComponent;
    GameObject mPetObj;
    Vector3 mInitialTruckPosition;
    Quaternion mInitialTruckRotation;
    int mCurrCamIndex;

    public void OnEnable()
    {
        Debug.Log("TruckParadeManager script enabled");
        
        ObClickable clickComp = (ObClickable)_Truck.GetComponent("ObClickable");
        clickComp.OnMouseExit();
        
        mCurrCamIndex = 0;
        
        AvAvatar.SetActive(false);
        AvAvatar.pState = AvAvatarState.PAUSED;
        AvAvatar.pObject.SetActiveRecursively(true);
        
        // Saved so StopParade can put the truck back where the parade began.
        mInitialTruckPosition = _Truck.transform.position;
        mInitialTruckRotation = _Truck.transform.rotation;
        
        // position avatar in truck
        // some what of a hack, but it's probably quicker/simpler than altering the skinned mesh offsets
        Transform rootBone = AvAvatar.pObject.transform.Find("Legs/Root_J");

        // The joint's rotation is reset first so the avatar's identity local rotation lines it up
        // with the joint.
        _TruckJointTransform.transform.localRotation = Quaternion.identity;
        AvAvatar.pObject.transform.parent = _TruckJointTransform;
        // This places the avatar's root bone at -_AvatarToTruckJointOffset in joint space,
        // assuming unit avatar scale. For example, a root bone at (0,1,0) and an offset of
        // (0,0.2,0) give a local position of (0,-1.2,0), which puts the bone at (0,-0.2,0).
        AvAvatar.pObject.transform.localPosition = -rootBone.localPosition - _AvatarToTruckJointOffset;
        AvAvatar.pObject.transform.localRotation = Quaternion.identity;

        // set and play animation on avatar
        AvAvatarAnimation animation = new AvAvatarAnimation("ParadeWave");
        animation.mWrapMode = WrapMode.Loop;
        animation.mFadeLength = 0.0f;
        
        AvAvatar.pObject.BroadcastMessage("Animate", animation, SendMessageOptions.DontRequireReceiver);
        
        // check for pet in the scene, hide, and disable while driving
        mPetObj = GameObject.Find("Pet");
        
        // The pet is optional, and its reference is kept so StopParade can restore it.
        if(mPetObj != null)
        {
            UtUtilities.HideObject(mPetObj.transform, true);
            mPetObj.active = false;
        }
        
        //enable first camera
        _Cameras[mCurrCamIndex].active = true;
        
        mUI = (UiTruckParade)GameObject.Find("PfUiTruckParade").GetComponent("UiInterface");
        mUI.enabled = true;
        mUI.mTruckManager = this;
        
        mTruckParadeComponent = (TruckParade)_Truck.GetComponent("TruckParade");
        // Enabling TruckParade runs its OnEnable, which restarts the truck on the entry spline at
        // minimum speed.
        mTruckParadeComponent.enabled = true;
        
        mUI.mTruckParadeComponent = mTruckParadeComponent;
        
        // play truck idle anim
        _Truck.animation.Play("Run");
        
        // setup follow cam on truck
        TruckParadeOrbitCam cam = ( TruckParadeOrbitCam ) _Cameras[2].GetComponent( "TruckParadeOrbitCam" );
        // This must be set before camera 2 is enabled, because TruckParadeOrbitCam.OnEnable
        // parents itself to mTarget. Indexing camera 2 also needs at least three cameras.
        cam.mTarget = _Truck;
        
        //play background music
        SnIChannel sndObject = SnChannel.Play( _BackgroundMusic, "Music_Pool", true );
        sndObject.pLoop = true;
        
        // start tutorial
        TutorialManager.StartTutorial( _TutorialTextAsset, "tnTruckParadeFirstTime", true, 2, null );
    }
    
    public void StopParade()
    {
        Debug.Log("Stopping Truck Parade");
        
        _Cameras[mCurrCamIndex].active = false;
        
        mUI.mTruckManager = null;
        mUI.mTruckParadeComponent = null;
                
        mUI.enabled = false;
        mTruckParadeComponent.enabled = false;
        
        _Truck.animation.Play("Idle");
        
        _Truck.transform.position = mInitialTruckPosition;
        _Truck.transform.rotation = mInitialTruckRotation;
        
        // turn on and position avatar
        AvAvatar.pObject.transform.parent = null;
        // The avatar was just detached from the truck joint, so it moves freely to the exit
        // marker.
        AvAvatar.SetActive( true );        
        AvAvatar.pState = AvAvatarState.IDLE;
        AvAvatar.SetPosition(_AvatarExitMarker.transform);

        // check for pet in the scene, show, and enable
        if(mPetObj != null)
        {
            UtUtilities.HideObject(mPetObj.transform, false);
            mPetObj.active = true;
            ((PsPet)mPetObj.GetComponent("PsPet")).MoveToAvatar();
        }
        
        // stop background music
        SnIChannel music = SnChannel.FindChannel("Music_Pool","MusicChannel");
        music.pLoop = false;
        music.Stop();
        
        // stop VO and SFX
        SnIChannel channel = SnChannel.FindChannel("SFX_Pool","SFXChannel");
        channel.Stop();
        
        TutorialManager.StopTutorials();
        
        // disable component
        gameObject.active = false;
        
        // check for task completion
        TaskManager.CheckForTaskCompletion("Parade", "");
        // Task completion and the reward run after this object has been deactivated.
        TaskManager.GiveTaskReward();
    }
    
    public void CycleCameras()
    {
        _Cameras[mCurrCamIndex].active = false;
        
        // The index wraps around: with three cameras it goes 0, 1, 2, 0, and only the camera at
        // the new index is left active.
        mCurrCamIndex = (mCurrCamIndex + 1) % _Cameras.Length;
        Debug.Log("mCurrCamIndex: " + mCurrCamIndex);
        
        _Cameras[mCurrCamIndex].active = true;
    }
}
