/*
 * Makes each rock a one-time obstacle per run. On the first trigger hit it plays "Hit" on the rock
 * and on Kisha and broadcasts Collect to _MessageObject. Once the rock's animation stops playing,
 * it hides the rock, loops the animations again, sets the avatar rowing and asks the controller to
 * resume. Restart re-arms the rock.
 */
using UnityEngine;

public class RockCollect : MonoBehaviour 
{
	public GameObject _MessageObject;
	
	private bool mCollected = false;
	private GameObject mKisha;
	private Animation mKishaAnimation;
	
	private void Start()
	{
		mKisha = GameObject.Find( "PfCanoe/PropRoot/CanoeMain/NpcBone/PfKisha2Canoe" );
		mKishaAnimation = ( Animation )mKisha.GetComponent( "Animation" );
	}

	private void Update()
	{
		// The looping Play below keeps this branch from running every frame.
		if ( !animation.isPlaying )
		{
			Component[] renderers =	transform.GetComponentsInChildren( typeof( Renderer ) );
			Renderer childRenderer;
			Component component; for( int i = 0, j = renderers.Length; i < j; i++ ) { component = renderers[i]; childRenderer = ( Renderer )component;
				childRenderer.enabled = false;
			}
			
            // _MessageObject is set to null by Restart and OnExit in CanoeController, so it is
            // checked before use.
            CanoeController canoeController = ( _MessageObject != null ) ? ( CanoeController )_MessageObject.GetComponent( "CanoeController" ) : null;
            animation.Play();
			animation.wrapMode = WrapMode.Loop;
			mKishaAnimation.animation.Play();
			mKishaAnimation.animation.wrapMode = WrapMode.Loop;
			AvAvatar.PlayAnim("Row", WrapMode.Loop);
            if ( canoeController != null )
            {
                canoeController.mRestartSpline = true;
            }
		}
	}
	
	private void OnTriggerEnter( Collider coll )
	{
		// Repeat triggers are ignored until Restart clears mCollected.
		if ( mCollected )
		{
			return;
		}
		
		mCollected = true;
		animation.Stop();

		animation.Play( "Hit" );
		animation.wrapMode = WrapMode.Once;
		mKishaAnimation.animation.Stop();
		mKishaAnimation.animation.Play( "Hit" );
		mKishaAnimation.animation.wrapMode = WrapMode.Loop;
		
		if ( _MessageObject != null )
		{
			_MessageObject.BroadcastMessage( "Collect", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void Restart()
	{
	    mCollected = false;
		Component[] renderers =	transform.GetComponentsInChildren( typeof( Renderer ) );
		Renderer childRenderer;
		Component component; for( int i = 0, j = renderers.Length; i < j; i++ ) { component = renderers[i]; childRenderer = ( Renderer )component;
			childRenderer.enabled = true;
		}
	}	
}
