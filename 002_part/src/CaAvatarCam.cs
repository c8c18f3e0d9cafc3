/*
 * Third-person camera that, in LateUpdate, places itself at _Offset in the avatar's local frame
 * and looks at a point _FocusHeight above the avatar. Start binds the target to AvAvatar.pObject,
 * or otherwise to the PfAvatar object, and registers this object as AvAvatar.pAvatarCam. Each
 * frame a line from a focus point to the desired camera spot is tested. If geometry blocks it and
 * _IgnoreCollision is false, the camera is pulled in toward the hit point.
 */
using UnityEngine;

public class CaAvatarCam : MonoBehaviour
{
    public Transform _Avatar;
    public Vector3 _Offset;
    public float _FocusHeight;
    public bool _IgnoreCollision;

    void Start()
    {
        if (AvAvatar.pObject != null)
        {
            _Avatar = AvAvatar.pObject.transform;
            AvAvatar.pAvatarCam = gameObject;
        }
        else
        {
            GameObject objAv = GameObject.Find("PfAvatar");
            if (objAv != null)
            {
                _Avatar = objAv.transform;
                AvAvatar.pAvatarCam = gameObject;
            }
        }
    }

    void LateUpdate()
    {

        if (_Avatar != null)
        {
            CharacterController controller = _Avatar.GetComponent(typeof(CharacterController)) as CharacterController;
            Vector3 focus = _Avatar.position + new Vector3(0, _FocusHeight, 0);
            if (controller != null)
            {
                focus = _Avatar.position + new Vector3(0, controller.height / 2, 0);
            }
            Vector3 offset = _Avatar.position + _Avatar.TransformDirection(_Offset);

            // layers the collision check ignores
            int ignoreLayers = 1 << LayerMask.NameToLayer("Avatar") |
                1 << LayerMask.NameToLayer("Collectibles") |
                1 << LayerMask.NameToLayer("Ignore Raycast");
            // After inversion the mask covers every other layer, so avatar, collectible and Ignore
            // Raycast objects never pull the camera in.
            ignoreLayers = ~ignoreLayers;

            RaycastHit hit;
            if (Physics.Linecast(focus, offset, out hit, ignoreLayers) && !_IgnoreCollision)
            {
                // compute new focus height
                focus = _Avatar.position + new Vector3(0, _FocusHeight, 0);
                // Keeps the desired height but moves x and z to the hit point. A second linecast
                // from the _FocusHeight point then stops the camera at any surface in between.
                offset = new Vector3(hit.point.x, offset.y, hit.point.z);

                // detect collision with camera to floor line
                // and adjust accordingly
                RaycastHit camHit;
                if (Physics.Linecast(focus, offset, out camHit, ignoreLayers))
                {
                    transform.position = camHit.point;
                }
                else
                {
                    transform.position = offset;
                }
            }
            else
            {
                transform.position = _Avatar.position + _Avatar.TransformDirection(_Offset);
            }

            // The look target always uses _FocusHeight, even on frames where the controller height
            // was used for the collision test.
            Vector3 focusPos = _Avatar.position + new Vector3(0, _FocusHeight, 0);
            transform.LookAt(focusPos);
        }

    }
}
