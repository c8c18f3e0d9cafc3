/*
 * Head part menu that keeps the skin texture (_MainTex2) and eyes texture (_MainTex3) through a
 * mesh swap. It reads both from the renderer before the base swap and writes them back only if the
 * swap succeeds. The material is then kept across level loads.
 */
using UnityEngine;

public class UiAVMenuHeads : UiAVPartMenu
{
    public override string GetPartType()
    {
        return "Head";
    }

    public override bool OnMeshSwap(Transform inPartInstance, AvPart.Geometry inGeometry)
    {
        Texture skinTexture = null;
        Texture eyesTexture = null;

        Renderer renderer = AvPart.Geometry.FindRenderer(inPartInstance);

        if (renderer != null)
        {
            skinTexture = renderer.material.GetTexture("_MainTex2");
            eyesTexture = renderer.material.GetTexture("_MainTex3");
        }

        // When the base swap fails, false is returned and no texture is restored.
        if (base.OnMeshSwap(inPartInstance, inGeometry))
        {
            if (skinTexture != null)
            {
                // skinTexture can only be non-null if the renderer was found.
                renderer.material.SetTexture("_MainTex2", skinTexture);
            }

            if (eyesTexture != null)
            {
                renderer.material.SetTexture("_MainTex3", eyesTexture);
            }

            if (renderer != null)
            {
                GameObject.DontDestroyOnLoad(renderer.material);
            }

            return true;
        }

        return false;
    }
}
