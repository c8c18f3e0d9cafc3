/*
 * Bootstraps the game. It instantiates the asset-bundle prefab under the name "PseudoBundles",
 * keeps it across level loads, and forces AvPartAssets to finish initializing. Update then polls
 * until all XML reads are done and loads _StartLevel on a later frame.
 */
using UnityEngine;

public class AvWiiStartup : MonoBehaviour
{
    public GameObject _AssetBundles;

    public string _StartLevel = "";

    private bool mReadyForNextLevel;

    // Use this for initialization
    void Start()
    {
        if (_StartLevel == "")
        {
            Debug.Log("WARNING: NEXT LEVEL NOT SPECIFIED!!");
        }

        if (_AssetBundles == null)
        {
            Debug.LogError("ERROR: ASSET BUNLDES NOT DEFINED!!");
            // Returns before forcing initialization, but Update still keeps polling
            // XMLReadComplete every frame.
            return;
        }

        GameObject bundles = (GameObject)GameObject.Instantiate(_AssetBundles);

        if (bundles == null)
        {
            Debug.LogError("ERROR: ASSET BUNLDES NOT DEFINED!!");
            return;
        }

        bundles.name = "PseudoBundles";

        GameObject.DontDestroyOnLoad(bundles);

        AvPartAssets.ForceCompleteInitialization(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (mReadyForNextLevel == false)
        {
            if (AvPartAssets.XMLReadComplete())
            {
                Debug.LogError("________________________________ ALL XML READS COMPLETE!!");

                // The level loads on a following frame, not this one. With an empty _StartLevel
                // the scene stays here, having only been warned in Start.
                mReadyForNextLevel = true;
            }
        }
        else if (_StartLevel != "")
        {
            // Called on every frame once ready, until the level actually changes.
            Application.LoadLevel(_StartLevel);
        }
    }
}
