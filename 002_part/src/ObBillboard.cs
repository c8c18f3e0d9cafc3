/*
 * Runs a billboard mini-game: when activated it hides and pauses the avatar, hides the pet,
 * disables clickables and the toolbar, and places a build-mode camera in front of the billboard.
 * While input is accepted, shaking the remote or holding Space fades the canvas material's alpha
 * and plays a swipe sound if the SFX channel is idle. Reaching zero alpha stops input, plays a
 * finishing sound and reports task completion. CloseBillboard restores the avatar, camera and UI
 * and grants the task reward.
 */
using UnityEngine;

public class ObBillboard : MonoBehaviour
{
    public AudioClip _IntroVO;
    public AudioClip _FadeDoneSFX;
    public AudioClip _SwipeSFX;

    /// <summary>
    /// Alpha removed per second while swiping; at 0.001 a fully opaque canvas needs about 1000
    /// seconds of swiping.
    /// </summary>
    public float _FadeConstant = 0.001f;

    public float _CameraDistance = 6.0f;
    public float _CameraHeight = 2.5f;
    public float _CameraLootAtHeight = 3.0f;

    public Texture _ResultTexture;

    /// <summary>
    /// Acceleration above this value on any single axis counts as a swipe.
    /// </summary>
    public const float _ACC_TRIGGER_THRESHOLD = 1.3f;
    public static bool  pBillboardActive = false;

    private GameObject mCameraObj = null;
    private UiToolbar mUiToolBar = null;
    private UiBillboard mUI = null;
    private Material mCanvasMat;
    private bool mbInputAccecpted;


    public void Start()
    {
        pBillboardActive = false;

        mCameraObj = ((UiBuildMode )GameObject.Find("PfUiToolbar").GetComponent("UiBuildMode"))._Camera;
        mUiToolBar = (UiToolbar )GameObject.Find("PfUiToolbar").GetComponent("UiToolbar");
        mUI = (UiBillboard)GetComponent("UiBillboard");

        Transform billBoardTransformMesh = gameObject.transform.Find("Billboard/BillboardMesh");
        Debug.Log("billBoardTransformMesh: " + billBoardTransformMesh.name);

        // The mesh's second material slot is the canvas that fades, and its _ResultTex property
        // receives _ResultTexture.
        mCanvasMat = billBoardTransformMesh.renderer.materials[1];
        Debug.Log("mCanvasMat: " + mCanvasMat.name);

        mCanvasMat.SetTexture("_ResultTex", _ResultTexture);
  
    }


    private void OnActivate()
    {
        AvAvatar.pObject.SetActiveRecursively(false);
        AvAvatar.pState = AvAvatarState.PAUSED;

        AvAvatar.pAvatarCam.active = false;
        PsPet.HideCurrentPet(true);
        ObClickable.pGlobalActive = false;

        mUiToolBar.enabled = false;
        mUI.enabled = true;

        mCameraObj.active = true;
        mCameraObj.camera.active= true;
        // With the defaults, the camera sits 6 units along the billboard's forward vector and 2.5
        // up, aimed at a point 3 units above the billboard's origin.
        mCameraObj.transform.position = gameObject.transform.position + gameObject.transform.forward * _CameraDistance  + Vector3.up * _CameraHeight;
        mCameraObj.transform.LookAt(gameObject.transform.position + Vector3.up * _CameraLootAtHeight);

        mbInputAccecpted = true;
        pBillboardActive = true;

        SnChannel.Play(_IntroVO, "VO_Pool", 0, true, gameObject);        
    }

    public void CloseBillboard()
    {
        mCameraObj.camera.active = false;
        mCameraObj.active = false;

        AvAvatar.SetActive(true);
        AvAvatar.pState = AvAvatarState.IDLE;

        PsPet.HideCurrentPet(false);
        ObClickable.pGlobalActive = true;
        mUiToolBar.enabled = true;
        mUI.enabled = false;

        mbInputAccecpted = false;
        pBillboardActive = false;

		TaskManager.GiveTaskReward();
    }

   public void Update()
   {
       if(mbInputAccecpted)
       {
           WiiRemote remote = WiiInput.GetControllerState(0);

           if (Mathf.Abs(remote.acceleration.x) > _ACC_TRIGGER_THRESHOLD || Mathf.Abs(remote.acceleration.y) > _ACC_TRIGGER_THRESHOLD || Mathf.Abs(remote.acceleration.z) > _ACC_TRIGGER_THRESHOLD || Input.GetKey(KeyCode.Space))
           {               
                SnIChannel channel =  SnChannel.FindChannel("SFX_Pool", "SFXChannel");

                if (!channel.pAudioSource.isPlaying)
                        SnChannel.Play(_SwipeSFX, "SFX_Pool", 0, true, gameObject);

               Color color =  mCanvasMat.color;
               // Scaling by Time.deltaTime keeps the fade rate independent of frame rate.
               color.a -= _FadeConstant * Time.deltaTime;
               if (color.a < 0)
               {
                   Debug.Log("Fading Canvas Done");
                   color.a = 0.0f;
                   mbInputAccecpted = false;
                   SnChannel.Play(_FadeDoneSFX, "SFX_Pool", 0, true, gameObject);
                   mCanvasMat.color = color;
                   TaskManager.CheckForTaskCompletion("Build", "", "PfBillboard");
               }
               mCanvasMat.color = color;	
           }
       }       
   }   
}
