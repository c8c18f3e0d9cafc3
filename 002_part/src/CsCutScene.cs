using UnityEngine;
using System;

/// <summary>
/// Runs all actors on a shared clock while the component is enabled and disables itself when every
/// actor ends or the player skips.
/// </summary>
public class CsCutScene : MonoBehaviour {
    public CsCutSceneActor[] _Actors        = null;
    public GameObject _MessageObject        = null;

    public GameObject _OldCamera            = null;

    [NonSerialized]
    public float _CurTime           = 0.0f;

    [NonSerialized]
    GameObject mCurCamera           = null;

    public bool _Interruptable = true;

    public bool _EndOfGame			    = false;

    public string _NextLevelName		= "";
    public string _NextLevelStartMarkerName	= "";

    void StartCutScene() {
        // On game end, progress is completed and saved before playback so the save can run while
        // the scene plays.
        if(_EndOfGame) {
            Debug.Log("(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_) GAME END");
            WiiFrameUpdate.pGameMode = GameMode.NORMAL;
            ProductData.CompletePlayThrough();
            ProductData.Save();

            WiiFrameUpdate.ForcedSaveRecord3();

            Debug.Log("(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_) PLAY THROUGH COMPLETED: " +
                      ProductData.pInstance.PlayThrough);
            if(TaskManager.pInstance != null) {
                TaskManager.pInstance.KillAllTasks();
            }
        }

        Debug.Log("CutScene stated name =" + this.name);

        UiPauseMenu.pDisablePause = true;
		
		// Remembers the camera to restore when no fixed one was set; Camera.current may be null
		// outside rendering.
		if(_OldCamera == null) {
			if( Camera.current != null ) {
				_OldCamera = Camera.current.gameObject;
			}
			else
			{
				_OldCamera = null;
			}
		}

		mCurCamera = null;

        // Pauses the avatar so input does not move it during the scene.
        if(AvAvatar.pObject != null) {
            AvAvatar.pState = AvAvatarState.PAUSED;
        }

		if( _MessageObject != null ) {
			
			_MessageObject.SendMessage(	"OnCutSceneMessage",
		            					new CsCutSceneEvent(CsCutSceneEventType.START, gameObject.name),
		            					SendMessageOptions.DontRequireReceiver);

		}

		_CurTime = 0.0f;
		foreach( CsCutSceneActor actor in _Actors ) {
			actor.StartCutScene( this );
		}
    }

    /// <summary>
    /// Switches the active cutscene camera; null restores _OldCamera. Setting the same camera again
    /// does nothing.
    /// </summary>
    public void SetCamera(GameObject newCam) {
        if(newCam != null) {
            Debug.Log("CutScene Camera set to " + newCam.name);
        } else {
            Debug.Log("CutScene Camera set to null");
        }
        if(mCurCamera == newCam) {
            return;
        }
        if(mCurCamera != null) {
            mCurCamera.active = false;
        }
        mCurCamera = newCam;
        if(mCurCamera == null) {
            if(_OldCamera != null) {
                _OldCamera.active = true;
            }
        } else {
            if(_OldCamera != null) {
                _OldCamera.active = false;
            }
            mCurCamera.active = true;
            Debug.Log("CutScene Camera set to " + newCam.name);
        }
    }

    void StopCutScene() {
		UiPauseMenu.pDisablePause = false;
		
		if( _MessageObject != null ) {
			
			_MessageObject.SendMessage(	"OnCutSceneMessage",
		            					new CsCutSceneEvent(CsCutSceneEventType.END, gameObject.name),
		            					SendMessageOptions.DontRequireReceiver);

		}
		
		// A level load replaces the scene, so cameras are only restored when no next level is
		// given.
		if(_NextLevelName.Length > 0) {
            AvAvatar.pStartLocation = _NextLevelStartMarkerName;
		    // Outside the editor the game end resets the application instead of loading a level.
		    if(_EndOfGame && !Application.isEditor) {
                RsResourceManager.AppReset(_NextLevelName,
                                           ProductConfig.pResetFadeTime,
                                           ProductConfig.pResetTexturePosition,
                                           ProductConfig.pResetTextureNames);
                return;
            } else {
                RsResourceManager.LoadLevel(_NextLevelName);
            }
		}
		else if( mCurCamera != null && mCurCamera != _OldCamera ) {
            mCurCamera.active = false;
            if(_OldCamera != null) {
                _OldCamera.active = true;
            }
        }

        Debug.Log("Cutscene ended, name = " + this.name);

        // Disabling the component stops Update; enabling it again restarts from time 0 via
        // OnEnable.
        active = false;
    }

    void OnEnable() {
        StartCutScene();
    }

    void OnDisable() {
    }

	// Update is called once per frame
	void Update () {
        if(_Interruptable && Input.GetButtonUp("Fire1")) {
            // Skipping and natural end both wait while the end-of-game save is unfinished, so a
            // skip press is ignored until then.
            if(_EndOfGame && !WiiFrameUpdate.pLastSaveComplete) {
                Debug.Log("(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_) SAVING IN PROGRESS!!");
            } else if(!WiiLoadingScreen.pActive) {
                StopCutScene();
                return;
            }
        }
		_CurTime += Time.deltaTime;
		bool bActive = false;
		// Every actor is updated each frame; the scene stays alive while any returns true.
		foreach( CsCutSceneActor actor in _Actors ) {
			bActive |= actor.Update( _CurTime );			
		}
		if( !bActive ) {
            if(_EndOfGame && !WiiFrameUpdate.pLastSaveComplete) {
                Debug.Log("(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_) SAVING IN PROGRESS!!");
            } else {
                StopCutScene();
            }
		}
    }
}
