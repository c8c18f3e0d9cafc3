/*
 * Shows a module's gold-star count as a number drawn onto this object's texture. Start finds the
 * child text camera and the GUI text object. Update waits for SceneData to be ready and writes the
 * stored count once, and AddStar increments the count and writes it again. WriteNumber queues a
 * delayed text render on the avatar camera into a new render texture, then hands that texture to
 * this object.
 */
using UnityEngine;

public class StarSign : MonoBehaviour
{
    public Transform _TextObj = null;
    public Transform _TextCamera = null;
    public string _TextObjName = "StarTextGUIText";
    public string _ModuleName = "";
    /// <summary>
    /// Set by WriteNumber, so Update asks for the count only until the first write.
    /// </summary>
    private bool mNumberSet = false;
    public GameObject _AvatarCam = null;

    public int GetNumberStars()
    {
        return SceneData.GetGoldStars(_ModuleName);
    }

    public void AddStar()
    {
        WriteNumber(SceneData.AddGoldStar(_ModuleName));
    }

    private void Start()
    {
        _TextCamera = transform.Find("TextCamera");

        if (_TextObj == null)
        {
            _TextObj = GameObject.Find("StarTextGUIText").transform;
        }
    }

    public void WriteNumber(int num)
    {
        if (_AvatarCam == null)
        {
            _AvatarCam = GameObject.Find("PfAvatarCamera");
        }
        
        GrTextDelayRenderer delayRender = (GrTextDelayRenderer)_AvatarCam.GetComponent("GrTextDelayRenderer");
        if (delayRender == null)
        {
            delayRender = (GrTextDelayRenderer)_AvatarCam.AddComponent("GrTextDelayRenderer");
        }

        // A new 64x64 texture with no depth buffer is created on every call.
        RenderTexture rt = new RenderTexture(64, 64, 0);
        delayRender.AddDelayedRender(_TextCamera.camera, _TextObj.gameObject.guiText, num.ToString(), _TextObj.gameObject.guiText.alignment, rt, null);

        UtUtilities.SetObjectTexture(gameObject, 0, rt);

        mNumberSet = true;
    }

    private void Update()
    {
        if (!mNumberSet &&
            SceneData.pIsReady)
        {
            WriteNumber(GetNumberStars());
        }
    }
}
