using UnityEngine;

/// <summary>
/// Object count display: while mEnabled is on (the startup turns it off), the number of game
/// objects and of scripts in the level shows in the screen's top left corner.
/// </summary>
public class ShowObjectStats : MonoBehaviour
{
    public static bool mEnabled = false;

    void OnGUI()
    {
        if (mEnabled)
        {
            int objects = FindObjectsOfType(typeof(GameObject)).Length;
            int scripts = FindObjectsOfType(typeof(MonoBehaviour)).Length;
            GUI.Label(new Rect(10, 30, 250, 20), "Objects: " + objects + "  Scripts: " + scripts);
        }
    }
}
