/*
 * Clears ObClickable's global active flag and removes the load screen at start. When a cut scene
 * END event arrives, it reports a "Visit"/"Library" task completion unless _CheckTaskCompletion is
 * cleared.
 */
using UnityEngine;

public class PsCutSceneMain : MonoBehaviour
{
    #region Data Members

    public bool     _CheckTaskCompletion = true;

    #endregion

    #region MonoBehaviour Methods

    private void Start( )
    {
        ObClickable.pGlobalActive = false;
        RsResourceManager.DestroyLoadScreen();
    }

    #endregion

    #region Event Handers

    public void OnCutSceneMessage( CsCutSceneEvent inMessage )
    {
        if( inMessage._Type == CsCutSceneEventType.END )
        {
            // Check for a task completion here
            Debug.LogWarning( "Setting task stuffs");
            if( _CheckTaskCompletion == true )
            {
                TaskManager.CheckForTaskCompletion( "Visit", "Library" );
            }
        } 
    }
    
    #endregion
}
