using UnityEngine;

/// <summary>
/// Places the decoration that scene data records for this spot, and opens build mode when the spot
/// is activated.
/// </summary>
public class ObBuildSpot : MonoBehaviour
{
    private GameObject mObject;
    private string mObjectName;
    protected bool mInitialized = false;
    protected DecorManager mDecorManager = null;


    /// <summary>
    /// Gets the object.
    /// </summary>
    /// <value>The object.</value>
    public virtual object pObject
    {
        get { return (object)mObject; }
        set { mObject = (GameObject)value; }
    }

    /// <summary>
    /// Gets the name of the object.
    /// </summary>
    /// <value>The name of the object.</value>
    public virtual string pObjectName
    {
        // This is only usable once an object has been placed; mObject is null until then.
        get { return mObject.name; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is ready.
    /// </summary>
    /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
    public bool pIsReady
    {
        // True once the scene data lookup has run, even if no object was found.
        get { return mInitialized; }
    }

    public virtual void Awake()
    {
        mObject = null;
        GameObject obj = GameObject.Find("PfDecorManager");
        // Without a decor manager the spot can still open build mode, but it cannot recreate its
        // saved item.
        if (obj != null)
        {            
            mDecorManager = obj.GetComponent(typeof(DecorManager)) as DecorManager;
        }
    }

    /// <summary>
    /// Called when this object is activated, invokes the Build-Mode.
    /// </summary>
    private void OnActivate()
    {
        // Ignored while build mode is already open, so the target spot is not switched mid-build.
        UiBuildMode uiBuildMode = (UiBuildMode)AvAvatar.pToolbar.GetComponent("UiBuildMode");

        // already opened, don't do any thing
        if (uiBuildMode.enabled)
            return;

        // Inform Build mode where to install new statue.
        uiBuildMode._BuildSpot = gameObject;

        // Show build mode
        uiBuildMode.enabled = true;
        uiBuildMode.Enable();
    }

    public virtual void Update()
    {
        // Waits for SceneData, then looks up once; mInitialized is set first so a failed lookup is
        // not retried every frame.
        if (!mInitialized && SceneData.pIsReady)
        {
            // Find game object name from scene data
            mInitialized = true;
            // Items are keyed by this spot's GameObject name, so spots with the same name get the
            // same item.
            mObjectName = SceneData.GetBuildObject(gameObject.name);
            
            // Found object for this build spot
            if (mObjectName != null)
            {
                //Create Decor Item here.
                if (mDecorManager != null)
                {
                    // Create game object
                    DecorManager.DecorItem decorItem = mDecorManager.GetItem(mObjectName);                    
                    if (decorItem != null)
                    {
                        mObject = (GameObject)Instantiate(decorItem._Object);
                        mObject.name = mObjectName;
                        mObject.transform.position = transform.position;
                        mObject.transform.rotation = transform.rotation;
                        // The prefab's scale is multiplied by the spot's scale, so a prefab at
                        // (1,2,1) on a spot scaled 2 becomes (2,4,2).
                        mObject.transform.localScale = Vector3.Scale(mObject.transform.localScale, transform.localScale);
                    }
                    else
                        Debug.LogError("ERROR: ObBuildSpot.Update - Decor item not found: " + mObjectName);
                }
                else
                    Debug.LogError("ERROR: ObBuildSpot.Update - Decor manager not found, unable to create item: " + mObjectName);
            }
        }
    }
}
