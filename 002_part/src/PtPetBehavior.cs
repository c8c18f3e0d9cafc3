/*
 * Runs one pet in the 12-slot game grid together with the box drawn behind it. `UiPtMain` creates
 * each pet, sets `PtMain`, `petId` and `boxObj`, then calls `blinkBox`, `fadeOut`, `setHint`,
 * `PlayCheer` and `PlaySleepIn` as the game moves on. Those calls only set timers and flags;
 * `Update` acts on them each frame. Mouse handlers change the box texture on hover and, on click,
 * pass the pet's ID back through `PtMain.ProcessDirection`. The pet shares `blockSquares`,
 * `petWithPresent` and `questionStarted` with `UiPtMain`.
 */
using UnityEngine;

public class PtPetBehavior : MonoBehaviour
{
	public UiPtMain PtMain;
	public int petId;
	public GameObject boxObj;
	/// <summary>
	/// Set on the first accepted click and never cleared here, so each pet is clicked, hinted and
	/// hover-lit at most once.
	/// </summary>
	private bool mClicked=false;
	private bool mFadeOut=false;
	private double mNextBlink=0;
	private double mNextIdle=0;
	private double mPlayCheer=0;
	/// <summary>
	/// Index into `PtMain._BoxTextures` that the box flashes, or -1 for no flashing.
	/// </summary>
	private int mBlinkBox=-1;
	private double mHintEnd=0;
	private bool mHint=false;
	private bool mSleep=false;
	private bool mSleepInPlaying=false;
	
	public Material boxMaterial;
	
	void OnEndAnim(AnimationEvent inEvent)
    {
	    // The event's data string must equal this pet's ID, so a sleep-in end event meant for
	    // another pet is ignored.
	    if((inEvent.animationState.name == "LGSleepIn") && (inEvent.data == petId.ToString()))
		{
		  mSleep=true;
		}
    }
	
	// Use this for initialization
	void Start ()
	{
	  foreach(AnimationState state in animation)
      {
	    state.speed=.3f;
      }	
	  // The integer `Random.Range` excludes its maximum, so the first fidget comes 5 to 19 seconds
	  // after start.
	  mNextIdle=Time.time + Random.Range(5, 20);
	  
	  animation["LGSleep"].wrapMode=WrapMode.Loop;
	  mSleepInPlaying=false;
	  animation.Play("LGStill");
	  
	  Debug.Log(boxObj.name);
	  // Uses `boxObj`, which `UiPtMain` sets right after instantiating the pet, before `Start`
	  // runs.
	  boxMaterial = GameObject.Find("/" + boxObj.name + "/ToyFinderBGMesh").renderer.materials[0];
	  boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[ (int) PtBoxStates.HIDDEN]);
 	  
	  Color cl= boxMaterial.GetColor("_Color");
      cl.a=1f;
 	  boxMaterial.SetColor("_Color", cl);
	}
	
	public void fadeOut(int id)
	{
	  boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[id]);
	  
	  Color cl= boxMaterial.GetColor("_Color");
      cl.a=0f;
 	  boxMaterial.SetColor("_Color", cl);
	  // The alpha starts at 0 and `Update` raises it by 0.03 per frame, reaching 1 after about 34
	  // frames.
	  mFadeOut=true;
	}
	
	public void blinkBox(int id)
	{
	  // Passing -1 stops flashing but leaves whichever texture was showing last.
	  mBlinkBox=id;
    }	
	
	public void setHint()
	{
	  // A pet that has been clicked keeps its texture and is not hinted.
	  if(!mClicked)
	  {
	    mHintEnd=Time.time+.5;
	    boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[ (int) (PtBoxStates.HINT)]);
	    mHint=true;
	  }
	}
	
	public void PlayCheer()
	{
	  // Schedules the cheer 0 or 1 seconds ahead, which staggers the pets that cheer at once.
	  mPlayCheer=Time.time+Random.Range(0, 2);
	}

	public void PlaySleepIn()
	{
	  // `Update` notices when this clip ends and starts the looping `LGSleep`.
	  animation.Play("LGSleepIn");
	  mSleepInPlaying=true;
	}	
	
	// Update is called once per frame
	void Update ()
	{
	  if(mBlinkBox!= -1)
      {
	    if(Time.time>mNextBlink)
	    {
           mNextBlink=Time.time+.2;	    
		   // Every 0.2 s the box swaps between the chosen texture and the hidden texture.
		   if(boxMaterial.GetTexture("_MainTex")==PtMain._BoxTextures[mBlinkBox])
		   {
	         boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[ (int) (PtBoxStates.HIDDEN)]);
	       }
	       else
	       {
	         boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[mBlinkBox]);
	       }
	    } 
	  }	
	  
	  if(!mClicked)
	  {
	    if(Time.time>mNextIdle)
	    {
	      // Picks `LGFidget01` or `LGFidget02`, because the integer range leaves out 3.
	      animation.Play("LGFidget0" + Random.Range(1, 3));
	      mNextIdle=Time.time + Random.Range(5, 20);
	    }
	  }
	  
	  if(mHint && Time.time>mHintEnd)
	  {
	    boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[ (int) (PtBoxStates.HIDDEN)]);
	    mHint=false;
	    // The end of a hint also lifts the click block that `OnMouseDown` set.
	    PtMain.blockSquares=false;
	  }
	  
	  if(mFadeOut)
	  {
	    Color cl= boxMaterial.GetColor("_Color");
	    cl.a+=.03f;
	    if(cl.a>=1f)
	    {
	      mFadeOut=false;
	      cl.a=1f;
	    }
	    boxMaterial.SetColor("_Color", cl);
	  }
	  
	  if(mSleep)
	  {
	    mSleep=false;
	    animation.Play("LGSleep");
	  }
	  
	  // A value of 0 means no cheer is scheduled.
	  if(mPlayCheer!=0 && Time.time>mPlayCheer)
	  {
	    animation.Play("LGCheer");
	    mPlayCheer=0;
	  }
	  
	  if(mSleepInPlaying && !animation.IsPlaying("LGSleepIn"))
	  {
	    mSleepInPlaying=false;
	    mSleep=true;
	  }
	  
	}
	
	void OnMouseOver()
	{
	  // Hover lighting is suppressed while the intro plays, while clicks are blocked, and on
	  // hinted or clicked pets.
	  if(!mClicked && !mHint && !PtMain.IsPlayingIntro() && !PtMain.blockSquares)
	  {
	    boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[ (int) (PtBoxStates.HOVER)]);
	  }
	}	
	
	void OnMouseDown()
	{
	  if((!mClicked) && (!PtMain.IsPlayingIntro()) && (!PtMain.blockSquares))
	  {
	  	mClicked=true;
	  	PtMain.blockSquares=true;
	  	
	  	// On the game's first click the present is hidden under some other pet, chosen at random.
	  	// The loop redraws until it differs from this pet, so the first click never wins at once.
	  	// The loop needs at least two pets to end.
	  	if(!PtMain.questionStarted)
	  	{
	  	  int len=PtMain.petList.Length;	
	  	  do
	  	  {
	  	    PtMain.petWithPresent=Random.Range(0, len);
	  	  }while(PtMain.petWithPresent==petId);
	  	  
	  	  boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[ (int) (PtBoxStates.FOUND)]);
	  	  animation.Play("LGCorrect");
	  	}
	  	
	  	// Runs on every accepted click, the first one included.
	  	PtMain.ProcessDirection(petId);
	  }  
	}	
	
	void OnMouseExit()
	{
	  if(!mClicked && !mHint && !PtMain.IsPlayingIntro() && !PtMain.blockSquares)
	  {
	    boxMaterial.SetTexture("_MainTex", PtMain._BoxTextures[ (int) (PtBoxStates.HIDDEN)]);
	  }
	}	
	
	
	
}
