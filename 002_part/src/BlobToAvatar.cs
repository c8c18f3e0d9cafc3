/*
 * Switches the avatar between real-time renderer shadows and a projector blob, based on the
 * quality level. On start the component reparents itself under the PfAvatar object and applies the
 * current level. After that, whenever QualitySettings.currentLevel differs from the last level
 * applied, it sets castShadows on every renderer under that parent and enables the projector the
 * opposite way.
 */
using UnityEngine;

// ******************************************
// BlobToAvatar.cs
// ******************************************

// put this on any projector object

public class BlobToAvatar : MonoBehaviour
{
    QualityLevel lastLevel;
    private Projector projector;

    void Start()
    {
        // This reparenting has to happen before GenerateShadow, which collects its renderers from
        // transform.parent.
        transform.parent = GameObject.Find("PfAvatar").transform;

        projector = transform.GetComponent(typeof(Projector)) as Projector;

        lastLevel = QualitySettings.currentLevel;

        GenerateShadow();
    }

    void Update()
    {

        // Checked every frame, but renderers are only touched when the level differs from
        // lastLevel, which GenerateShadow updates at its end.
        if (QualitySettings.currentLevel != lastLevel)
        {
            GenerateShadow();
        }
    }

    /// <summary>
    /// Generates a shadow depending on the quality level set in Edit->Project Settings->Quality
    /// </summary>
    private void GenerateShadow()
    {
        // Below Good, renderer shadows are turned off and the blob projector on; at Good or above,
        // renderer shadows are turned on and the projector off.
        if (QualitySettings.currentLevel < QualityLevel.Good)
        {

            Component[] rends = transform.parent.GetComponentsInChildren(typeof(Renderer));

            foreach (Renderer rend in rends)
            {
                rend.castShadows = false;
            }

            projector.enabled = true;
        }
        else
        {
            Component[] rends = transform.parent.GetComponentsInChildren(typeof(Renderer));

            foreach (Renderer rend in rends)
            {
                rend.castShadows = true;
            }

            projector.enabled = false;
        }

        // save last quality level
        lastLevel = QualitySettings.currentLevel;
    }
}
