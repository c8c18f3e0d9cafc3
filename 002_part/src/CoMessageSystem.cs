using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays one voice message at a time on VO_Pool and shows the speaker's icon on the toolbar. Later
/// messages wait in a queue, which advances on sound STOP or END events.
/// </summary>
public class CoMessageSystem : MonoBehaviour
{
	// static fields
	private static List<Message> mMessageQueue = new List<Message>();
	private static Message mMessage = null;
	
	internal static GameObject mInstance = null;
	internal static UiToolbar mToolBar = null;
	// static properties
	public static Message		pCurrentMessage 	{ 		get { return mMessage; 	} }
	/// <summary>
	/// Needs an instance in the scene, which Awake sets, and a ready NPC manager.
	/// </summary>
	public static bool			pIsReady			{		get { return mInstance != null && NPCManager.pIsReady; } }
	
	
	// static methods
	public static void PlayMessage(string inCharType, AudioClip inDialog)
	{
		PlayMessage(inCharType, inDialog, false);
	}
	
	public static void PlayMessage(string inCharType, AudioClip inDialog, bool inCanInterrupt)
	{
		UtDebug.Assert(pIsReady, "PLAY CALL WHEN MESSAGE SYSTEM NOT READY!!!");
				
		// if there is a current message that cant be interrupted- dont interrupt with play
		if (mMessage != null && !mMessage.mInterruptOK)
			return;
		
		// Reached only when nothing is playing or the current message allows interruption.
		// CloseMessage also empties the queue, so a direct play discards pending messages.
		CloseMessage();
		
		mMessage = new Message(inCharType, inDialog, inCanInterrupt);
	
		mMessage.Play();
	}
	
	public static void PlayMessageQueued(string inCharType, AudioClip inDialog, bool inCanInterrupt)
	{
		UtDebug.Assert(pIsReady, "PLAY CALL WHEN MESSAGE SYSTEM NOT READY!!!");
		
		// A message is queued only while another is current. Otherwise it plays at once.
		if (mMessage != null)
			mMessageQueue.Add(new Message(inCharType, inDialog, inCanInterrupt));
		else
			PlayMessage(inCharType, inDialog, inCanInterrupt);
	}
	
	public static void CloseMessage()
	{
		mMessageQueue.Clear();
		
		if (mMessage != null)
		{
			// The current message is cleared before Close stops its channel, so any sound event
			// raised while stopping finds no current message.
			Message message = mMessage;
			mMessage = null;
			message.Close();
		}
	}
	
	internal static Texture GetMessageIcon(string inNPCName)
	{
		return NPCManager.GetNPCIcon(inNPCName);
	}

	// Queued messages play in the order they were added.
	private static void PlayNextQueued()
	{
		if (mMessageQueue.Count > 0)
		{
			// get the messsage from the front of the list
			mMessage = mMessageQueue[0];
			
			// remove the front of the queue
			mMessageQueue.RemoveAt(0);
			
			// play the messasge at the front of the queue
			mMessage.Play();
		}
	}

	// instance methods
	void Awake()
	{
		mInstance = gameObject;
		mToolBar = null;
		
		// If the toolbar is not at this path, messages play audio without icons.
		GameObject objToolbar = GameObject.Find("PfCommonLevel/PfUiToolbar");
		if (objToolbar != null)
		{
			mToolBar = (UiToolbar)objToolbar.GetComponent(typeof(UiToolbar));
		}
	}
	
	void OnSnEvent(SnEvent inEvent)
	{
		Debug.Log("MESSAGE SYSTEM: ON SOUND EVENT: "+inEvent.mType+", SOUND ID: "+(inEvent.mClip==null?"NULL":inEvent.mClip.name)+", MESSAGE ID: "+(mMessage==null ? "NULL" : (mMessage.mDialog==null ? "NULL" : mMessage.mDialog.name) ));
		
		// if message is done playing, try to play next one on the queue
		if (inEvent.mType == SnEventType.STOP || inEvent.mType == SnEventType.END)
		{
			if (mMessage != null)
			{
				// normally we should never get this, but just in case, lets not cause a failure if it happens
				// assume someone else is using the sound system channel
				if (mMessage.mDialog != inEvent.mClip)
				{
					// A mismatch is only asserted. The current message is still treated as
					// finished.
					UtDebug.Assert(mMessage.mDialog == inEvent.mClip, "MESSAGE SYSTEM: ON SOUND END/STOP, SOUND ID DOES NOT MATCH MESSAGE!");
				}
				
				if (mMessage.mNPCIcon != null)
					mMessage.mNPCIcon.SetVisibility(false);
			
				if (mMessage.mNPCIconAnim != null)
					mMessage.mNPCIconAnim.SetVisibility(false);	
				
				mMessage = null;
			}

			PlayNextQueued();

			// The task manager gets every STOP or END event, whether or not it belonged to a
			// message.
			if (TaskManager.pInstance != null)
				TaskManager.pInstance.OnSnEvent(inEvent);
		}
	}
	
	// classes
	public class Message
	{
		// public members
		public AudioClip mDialog;
		public SnIChannel mChannel;
		public UiItem mNPCIcon;
		public UiItem mNPCIconAnim;
		public string mCharType = "";
		public bool mInterruptOK = true;
		
		// Constructor
		public Message(string inCharType, AudioClip inDialog, bool inCanInterrupt)
		{
			mCharType = inCharType;
			mDialog = inDialog;
			mInterruptOK = inCanInterrupt;
		}
		
		public void Play()
		{
			if (mDialog != null)
			{
				Debug.Log("MESSAGE SYSTEM: PLAY DIALOG: "+mDialog.name+", FOR CHAR: "+mCharType);
				
				// play accociated message
				mChannel = SnChannel.Play(mDialog, "VO_Pool", true, mInstance);
				
				if (mToolBar != null)
				{
					mNPCIcon = mToolBar.FindItem("NPCIcon");
					if (mNPCIcon != null)
					{
						Texture icon = GetMessageIcon(mCharType);
						
						mNPCIcon.SetTexture(icon);
						mNPCIcon.SetVisibility(true);
						Debug.Log("MESSAGE SYSTEM: IM ICON SET FOR CHAR: "+mCharType);
					}
					
					mNPCIconAnim = mToolBar.FindItem("NPCIconAnim");
					if (mNPCIconAnim != null)
					{
						mNPCIconAnim.SetVisibility(true);
					}
				}
					
			}
			else
			{
				Debug.LogError("MESSAGE SYSTEM: DIALOG IS NULL FOR CHAR: "+mCharType);
				
				// nothing will play, so no sound event will end this message: move on to the next one
				if (mMessage == this)
				{
					mMessage = null;
					PlayNextQueued();
				}
			}
		}
		
		/// <summary>
		/// Hides both icons. The channel is stopped only if it is still playing this message's
		/// clip, so a channel now used by another sound is left alone.
		/// </summary>
		public void Close()
		{
			// close item
			if (mNPCIcon != null)
				mNPCIcon.SetVisibility(false);
			
			// close item
			if (mNPCIconAnim != null)
				mNPCIconAnim.SetVisibility(false);			
			
			// close dialog
			if( mChannel != null && mChannel.pInUse && mChannel.pClip == mDialog )
				mChannel.Stop();
		}
	}
}
