/*
 * Handles a click on one hoverfly in the "CatchingGame" object's game, but only while that game is
 * not disabled. When the colours match, it counts the fly off, spawns sparks, plays the right
 * sound and destroys the fly, and it restarts the game once the count reaches zero. When they
 * differ, it plays the "Wrong" animation and a voice clip: _AudioWrong the first time across all
 * hoverflies, _AudioNo after that.
 */
using UnityEngine;

public class HoverflyScript : MonoBehaviour
{
	public string _RightColor;
	public string _HoverflyColor;
	public CatchGameType _Type;
	
	/// <summary>
	/// Static, so one flag is shared by every hoverfly; nothing here sets it back to true.
	/// </summary>
	private static bool mbIsFirstWrongFly = true;
	
	private GameObject mCatchGame;
	private CatchGame mCatchGameComponent;
	
	void Start ()
	{
		//used for sounds
		mCatchGame = GameObject.Find("CatchingGame");
		mCatchGameComponent = (CatchGame)mCatchGame.GetComponent("CatchGame");
	}
		
	void OnMouseUp()
	{
		if(!mCatchGameComponent._Disabled)
		{
			if(_RightColor.Equals(_HoverflyColor))
			{
			  	--mCatchGameComponent._FlyCnt;
			
				GameObject sparks = (GameObject)Instantiate(mCatchGameComponent._Sparks);
				sparks.transform.position = gameObject.transform.position;
				
				// The SFX pool is stopped first, so the right sound starts fresh rather than
				// layering over earlier click sounds.
				SnChannel.StopPool("SFX_Pool");
				mCatchGameComponent.PlaySoundFiles(new string[1] {mCatchGameComponent._SoundRight}, "SFX_Pool");
				
				// For example, a count going from 1 to 0 ends the round and calls OnRestart.
				if( mCatchGameComponent._FlyCnt <= 0)
				{
					Debug.Log ("**************************GAMEOVER************************");
					Destroy(gameObject);
					mCatchGameComponent.OnRestart();
				}
				if(gameObject != null)
				{
					Destroy(gameObject);
				}
			}
			else
			{
				animation.Play("Wrong");
				
				if(mbIsFirstWrongFly)
				{
					mbIsFirstWrongFly = false;
					mCatchGameComponent.PlaySoundFiles(new string[1]{mCatchGameComponent._AudioWrong});
				}
				else
				{
					mCatchGameComponent.PlaySoundFiles(new string[1]{mCatchGameComponent._AudioNo});
				}
			
				mCatchGameComponent.PlaySoundFiles(new string[1] {mCatchGameComponent._SoundWrong}, "SFX_Pool");
			}
		}
		
	}
	
}
