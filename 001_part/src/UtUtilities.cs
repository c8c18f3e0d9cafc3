using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for objects in the level: their textures, visibility and layers, and places next to
/// them on the ground.
/// </summary>
public static class UtUtilities
{
    /// <summary>
    /// How far below its start the ground is searched for.
    /// </summary>
    private const float GROUND_SEARCH_DEPTH = 1000.0f;

    public static bool FindPosNextToObject(ref Vector3 outPos, GameObject inObject, float inDistance)
    {
        float angle = 0.0f;
        return FindPosNextToObject(ref outPos, inObject, inDistance, 0.0f, ref angle, 30.0f, true, 10.0f, 0.0f);
    }

    /// <summary>
    /// A place inDistance from inObject, first straight in front of it turned by ioAngle degrees,
    /// then turning inAngleStep degrees at a time until the way from the object to the place (and
    /// inClearance beyond it) is free. With inOnGround the place is put on the ground found below
    /// inGroundSearch above it, plus inHeightOffset. ioAngle gets the angle used; false when every
    /// direction is blocked, and outPos is then left as it was.
    /// </summary>
    public static bool FindPosNextToObject(ref Vector3 outPos, GameObject inObject, float inDistance, float inClearance,
                                           ref float ioAngle, float inAngleStep, bool inOnGround, float inGroundSearch, float inHeightOffset)
    {
        if (inObject == null)
        {
            return false;
        }

        Transform t = inObject.transform;
        float step = (inAngleStep > 0.0f) ? inAngleStep : 360.0f;
        for (float turned = 0.0f; turned < 360.0f; turned += step)
        {
            float angle = ioAngle + turned;
            Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * t.forward;
            RaycastHit hit;
            if (Physics.Raycast(t.position, direction, out hit, inDistance + inClearance, ~0))
            {
                continue;
            }

            Vector3 pos = t.position + direction * inDistance;
            if (inOnGround)
            {
                pos.y = GetGroundHeight(pos, inGroundSearch) + inHeightOffset;
            }
            outPos = pos;
            ioAngle = angle;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The height of the ground under inPos, searched from inHeight above it; inPos.y when there is
    /// no ground below.
    /// </summary>
    public static float GetGroundHeight(Vector3 inPos, float inHeight)
    {
        RaycastHit hit;
        if (Physics.Raycast(inPos + Vector3.up * inHeight, Vector3.down, out hit, inHeight + GROUND_SEARCH_DEPTH, ~0))
        {
            return hit.point.y;
        }
        return inPos.y;
    }

    /// <summary>
    /// inCount picks from 0 to inRange - 1 in random order, none repeated within any inUniqueRun
    /// picks in a row (all different when inUniqueRun is inCount and inRange is at least that).
    /// </summary>
    public static int[] GenerateShuffleList(int inCount, int inRange, int inUniqueRun)
    {
        int[] list = new int[inCount];
        int run = Mathf.Min(inUniqueRun, inRange);
        List<int> free = new List<int>();
        for (int i = 0; i < inCount; i++)
        {
            free.Clear();
            for (int value = 0; value < inRange; value++)
            {
                bool recent = false;
                for (int back = 1; back < run && i - back >= 0; back++)
                {
                    recent |= list[i - back] == value;
                }
                if (!recent)
                {
                    free.Add(value);
                }
            }
            list[i] = (free.Count > 0) ? free[Random.Range(0, free.Count)] : 0;
        }
        return list;
    }

    public static void HideObject(Transform inObject, bool inHide)
    {
        if (inObject != null)
        {
            SetObjectVisibility(inObject.gameObject, !inHide);
        }
    }

    /// <summary>
    /// Shows or hides every renderer of the object and its children.
    /// </summary>
    public static void SetObjectVisibility(GameObject inObject, bool inVisible)
    {
        if (inObject == null)
        {
            return;
        }
        foreach (Component c in inObject.GetComponentsInChildren(typeof(Renderer), true))
        {
            ((Renderer)c).enabled = inVisible;
        }
    }

    public static void SetLayerRecursively(GameObject inObject, int inLayer)
    {
        if (inObject == null)
        {
            return;
        }
        inObject.layer = inLayer;
        foreach (Transform child in inObject.transform)
        {
            SetLayerRecursively(child.gameObject, inLayer);
        }
    }

    /// <summary>
    /// Makes the object and its children lit by themselves (for menus drawn without lights), or
    /// lit by the level again.
    /// </summary>
    public static void SetObjectSelfLite(Transform inObject, bool inSelfLit)
    {
        if (inObject == null)
        {
            return;
        }
        Shader shader = Shader.Find(inSelfLit ? "Self-Illumin/Diffuse" : "Diffuse");
        foreach (Component c in inObject.GetComponentsInChildren(typeof(Renderer), true))
        {
            foreach (Material m in ((Renderer)c).materials)
            {
                m.shader = shader;
            }
        }
    }

    /// <summary>
    /// Sets the main texture of material inMaterial of the object's renderer; nothing when it has
    /// no such material.
    /// </summary>
    public static void SetObjectTexture(GameObject inObject, int inMaterial, Texture inTexture)
    {
        if (inObject == null || inObject.renderer == null)
        {
            return;
        }
        Material[] materials = inObject.renderer.materials;
        if (inMaterial >= 0 && inMaterial < materials.Length)
        {
            materials[inMaterial].mainTexture = inTexture;
        }
    }

    /// <summary>
    /// Renders the text (over its background) through inCamera into inTarget, so it can be shown on
    /// a page; the text and background are shown only while they render.
    /// </summary>
    public static void TextRenderTexture(Camera inCamera, GUIText inText, RenderTexture inTarget, GUITexture inBackground)
    {
        if (inCamera == null || inText == null)
        {
            return;
        }
        inText.enabled = true;
        if (inBackground != null)
        {
            inBackground.enabled = true;
        }

        RenderTexture previous = inCamera.targetTexture;
        inCamera.targetTexture = inTarget;
        inCamera.Render();
        inCamera.targetTexture = previous;

        inText.enabled = false;
        if (inBackground != null)
        {
            inBackground.enabled = false;
        }
    }
}
