/*
 * Circles a camera around the truck set in mTarget, making one lap about every 18 s at radius 4.5
 * and height 1.5, and looks just above the target.
 */
using UnityEngine;

public class TruckParadeOrbitCam : MonoBehaviour
{
    [System.NonSerialized]
    public GameObject mTarget = null;
    
    private float mHeight = 1.5f;
    private float mDistance = 4.5f;
    private float mAngularSpeed = 0.35f;
    
    public void OnEnable()
    {
        Debug.Log("OrbitCam component enabled");
        
        // mTarget must already be set; the orbit is computed in the target's local space.
        transform.parent = mTarget.transform;
    }
    
    public void FixedUpdate() 
    {
        transform.localPosition = new Vector3(mDistance * Mathf.Cos(mAngularSpeed * Time.time), 
                                            mHeight, 
                                            mDistance * Mathf.Sin(mAngularSpeed * Time.time) );
        transform.LookAt(mTarget.transform.position + new Vector3(0,1,0));
    }    
}
