using UnityEngine;

/// <summary>
/// An item collected by touching it (a canoe's or a catch quest's pickups): the first touch hides
/// it and sends "Collect" with it to _MessageObject's tree; Restart shows it and makes it
/// collectable again.
/// </summary>
public class ObCollect : MonoBehaviour
{
    public GameObject _MessageObject;

    private bool mCollected = false;

    private void OnTriggerEnter(Collider inCollider)
    {
        // Each item counts once until Restart.
        if (mCollected)
        {
            return;
        }

        mCollected = true;
        SetVisible(false);

        if (_MessageObject != null)
        {
            _MessageObject.BroadcastMessage("Collect", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Restart()
    {
        mCollected = false;
        SetVisible(true);
    }

    private void SetVisible(bool inVisible)
    {
        Component[] renderers = GetComponentsInChildren(typeof(Renderer));

        foreach (Component renderer in renderers)
        {
            ((Renderer)renderer).enabled = inVisible;
        }
    }
}
