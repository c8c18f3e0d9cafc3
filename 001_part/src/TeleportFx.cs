using UnityEngine;

/// <summary>
/// Plays the teleport effect at a point: a copy of the level's PfTeleport (else of the PfTeleport
/// prefab) whose Teleport script plays it once and removes it.
/// </summary>
public class TeleportFx
{
    public const string EFFECT_NAME = "PfTeleport";

    public static void PlayAt(Vector3 inPosition)
    {
        Object template = GameObject.Find(EFFECT_NAME);

        if (template == null)
        {
            template = Resources.Load(EFFECT_NAME);
        }

        if (template == null)
        {
            Debug.LogWarning("NO TELEPORT EFFECT " + EFFECT_NAME);
            return;
        }

        GameObject fx = (GameObject)Object.Instantiate(template, inPosition, Quaternion.identity);
        fx.active = true;

        Teleport teleport = (Teleport)fx.GetComponent(typeof(Teleport));

        if (teleport != null)
        {
            teleport.played = false;
        }
    }
}
