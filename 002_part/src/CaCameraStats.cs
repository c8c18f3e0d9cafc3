/*
 * Draws debug labels at _Position showing this object's local position in feet and its forward and
 * up directions. The directions are given relative to the parent when there is one. Text is drawn
 * in blue, and the color is set back to white afterwards.
 */
using UnityEngine;

public class CaCameraStats : MonoBehaviour
{
    public Vector2 _Position;

    void OnGUI()
    {
        GUI.contentColor = Color.blue;
        string text;
        // Multiplying by 3.28 converts units to feet; for example, a local x of 10 is shown as
        // 32.800.
        Vector3 feetPos = transform.localPosition * 3.28f;
        text = string.Format("Position(f): {0:F3}, {1:F3}, {2:F3}", feetPos.x, feetPos.y, feetPos.z);
        Rect posRect = new Rect(_Position.x, _Position.y, 200, 20);
        GUI.Label(posRect, text);

        // Each label is 20 pixels tall, but the labels start only 10 pixels apart.
        Rect orientRect = new Rect(_Position.x, _Position.y + 10, 200, 20);
        GUI.Label(orientRect, "Orientation");

        Vector3 forward;
        if (transform.parent)
        {
            // InverseTransformDirection expresses the world direction in the parent's frame;
            // without a parent, the world direction is shown as is.
            forward = transform.parent.InverseTransformDirection(transform.forward);
        }
        else
        {
            forward = transform.forward;
        }

        text = string.Format("At: {0:F3}, {1:F3}, {2:F3}", forward.x, forward.y, forward.z);
        Rect atRect = new Rect(_Position.x, _Position.y + 20, 200, 20);
        GUI.Label(atRect, text);

        Vector3 up;
        if (transform.parent)
        {
            up = transform.parent.InverseTransformDirection(transform.up);
        }
        else
        {
            up = transform.up;
        }

        text = string.Format("Up: {0:F3}, {1:F3}, {2:F3}", up.x, up.y, up.z);
        Rect upRect = new Rect(_Position.x, _Position.y + 30, 200, 20);
        GUI.Label(upRect, text);
        // Restoring white keeps later GUI drawing in the same frame from being tinted blue.
        GUI.contentColor = Color.white;
    }
}
