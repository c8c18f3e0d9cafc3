using UnityEngine;

/// <summary>
/// Properties of an avatar object: whether the avatar creator may change it (else the creator edits
/// its own local avatar), and the skin texture it wears, set as the shared skin texture
/// (AvPart.SHADER_PROP_SKIN) whenever the avatar is enabled.
/// </summary>
public class AvAvatarProperties : MonoBehaviour
{
    public bool    _Modifiable = true;
    public Texture _DefaultSkin;

    void OnEnable()
    {
        if (_DefaultSkin != null)
        {
            Shader.SetGlobalTexture(AvPart.SHADER_PROP_SKIN, _DefaultSkin);
        }
    }
}
