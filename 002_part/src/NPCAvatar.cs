/*
 * Drives a non-player character: it reports its configured idle animation, plays one of four
 * fidgets at random, loops a talk animation for voice playback, and starts a normal engagement
 * when activated. On start it routes its clickable component's messages to the player's avatar and
 * initializes the base character. Stamps into the path map are tracked by their returned flags so
 * a later removal undoes the last stamp.
 */
using UnityEngine;
 
public class NPCAvatar : ChCharacter {
 
    public Vector3 _EngageOffset = Vector3.zero;
   

    ObClickable mClickable = null;
    public AudioClip _TextVO;
    public string _IdleAnimName;
    public GameObject mRewardItem = null;

    int mHeightMapStampFlags = 0;


    public override string GetIdleAnimationName()
    {
        return _IdleAnimName;
    }
   

    public Vector3 GetEngagementPos()
    {
        // The offset is in the NPC's local space, so it turns and scales with the NPC; (0,0,2)
        // gives a point two units along its local z axis.
        return transform.localToWorldMatrix.MultiplyPoint(_EngageOffset);
    }

    public void StampCurrentPosition()
    {
        // Clearing the previous stamp first keeps at most one stamp from this NPC in the map.
        RemoveStamp();
        if (mpPath.pIsMapValid)
            mHeightMapStampFlags = mpPath.StampMap(transform.position);
    }

    public void RemoveStamp()
    {
        if (mpPath.pIsMapValid && (mHeightMapStampFlags != 0))
            mpPath.UnStampMap(mHeightMapStampFlags);
        // Reset even when the map is invalid, so a later call does not unstamp stale flags.
        mHeightMapStampFlags = 0;
    }

    //----------------------- Overloaded Base methods ---------------------------

    public override void DoFidget()
    {
	    float val = UnityEngine.Random.value;

        // Random.value lies in [0,1], so each fidget has about equal chance; for example 0.6
        // selects IdleFidg03.
        if (val < 0.25f) 
		    PlayAnim("IdleFidg01", 0, 1, 1);
        else if (val < 0.5f)
		    PlayAnim("IdleFidg02", 0, 1, 1);
        else if (val < 0.75f)
		    PlayAnim("IdleFidg03", 0, 1, 1);
        else
            PlayAnim("IdleFidg04", 0, 1, 1);
    }

    void Start()
    {
	    mClickable = (ObClickable) gameObject.GetComponent("ObClickable");
	    mClickable._MessageObject = AvAvatar.pObject;
	    Initialize();
    }

    //npcs lipsync, but don't compute mouth contours.  just do an endless talk loop
    public void PlayMouthAnim()
    {		
		PlayAnim("EngageTalkNorm",-1,1,1);
    }

    //while they're being a news-caster, they don't i.e. they only have one idle aniamation
    public override bool IsAnimIdle(string aname, out bool lookatcam)
    {
        lookatcam = false;
        if (aname == _IdleAnimName)
            return true;
        else
            return false;
    }

    //-------------------------- Engagement stuff -----------------------------

    public void OnActivate()
    {
        UiInterface.MarkInputProcessed();
        Input.ResetInputAxes();
        EngagementMgr.pEngagementMgr.StartEngagement(this, EngagementMode.NORMAL);

        if (_TextVO == null)            
            return;
    }

    public void PlayVO(AudioClip clip)
    {
        SnChannel.Play(clip, "VO_Pool", true, gameObject);
        DoAction(transform, Character_Action.userAction1);
        PlayAnim("EngageTalkNorm", -1, 1, 1);      
    }

    public void EndEngagement()
    {
    }

    public void OnSnEnd(SnEvent snEvent)
    {
        EndEngagement();
        SetState(Character_State.idle);
    }
}
