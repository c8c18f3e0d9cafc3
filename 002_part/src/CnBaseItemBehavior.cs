/*
 * Each instance runs one tile of the matching game. CnBase.SetUpItems gives it a picture, a voice
 * clip and a pair ID. A click plays the "Reveal" animation forward, HideItem plays it backward,
 * and Update reports each finished flip to CnBase through SendMessage (OnItemReveal, OnItemHide).
 * Static fields shared by all tiles gate input and cap how many tiles are open at once. After a
 * match, CnBase calls ExitScreen, and Update turns the tile, moves it to its slot point, then
 * sends RevealSquare with its ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CnBaseItemBehavior : MonoBehaviour
{
    public GameObject  _MainSceneObj;   //pointer to main script
    protected CnBase   mCnBase;
    protected bool     mRollover = false;
    protected bool     mFlipping = false;
    protected bool     mLeaving = false;
    protected bool     mRotating = false;
    public int        _ID = -1;
    /// <summary>
    /// Shared count of tiles that are open or opening. OnMouseUp raises it, and the end of a
    /// backward flip in Update lowers it.
    /// </summary>
    public static int pNumOpen = 0;
    /// <summary>
    /// Only CnBase.PromptDone sets this true, after the first prompt ends. Until then OnMouseUp and
    /// OnMouseEnter ignore input.
    /// </summary>
    public static bool pAllowClicks = false;

    protected string          mContentVOName;
    protected string          mContentTextureName; //the file name for the texture us use with this item
    protected Texture         mContentTexture;
    protected AudioClip       mContentVoClip;      //the VO for the puzzle piece
    protected AudioClip       mSndRollover;        //play this when an item gets highlighted
    protected AudioClip       mSndFlip;            //play this when flipping
    protected AudioClip       mSndExitScreen;      //play this when an item leaves the stage
    protected SnIChannel      mExitSndCh;          
    
    protected int             mPairID;
    protected Transform       mRotationTransform;

    /// <summary>
    /// Indexed by _ID, the tile's grid slot 0–8 in reading order. It holds the y angle the tile
    /// turns to before PlayExitAnim. Slot 4 is the centre that CnBase leaves empty.
    /// </summary>
    protected int[] mRotAngle = {45, 90,135, 0,  0,180, -45,-90,-135 };
    // beginning position of the Ducks
    protected Vector3[] mSwimDest = new Vector3[]{
                                     new Vector3(-1.4f, 0,  1),new Vector3( 0, 0,  1),new Vector3( 1.8f, 0,  1),
                                     new Vector3(-1.4f, 0,  0),new Vector3( 0, 0,  0),new Vector3( 1.8f, 0,  0),
                                     new Vector3(-1.4f, 0, -1.3f),new Vector3( 0, 0,-1.3f),new Vector3( 1.8f, 0,-1.3f) };
    /// <summary>
    /// Base seconds between idle highlights. Each wait adds Range(-2, 4), so with 9 the wait falls
    /// between 7 and 13 seconds.
    /// </summary>
    public float AnimIdleTime = 9;
    float mIdleAnimTimer = 0.0f;
    bool mIdleAnim = false;

    /// <summary>
    /// Static, so while the pointer rests on any tile, every tile's Update calls ResetIdleAnim and
    /// no tile idles.
    /// </summary>
    static bool IsRollOver;
    public Material HighlightMaterial;
    /// <summary>
    /// The material's first shader, saved by GlowObject so RemoveGlow can restore it.
    /// </summary>
    Shader mShaders;
    float mIdleTargetTime = 15f;

    //------------------------------------------------------------------------
    public static int MAX_OPEN = 2;

    public virtual void Awake()
    {
        // Every tile writes these same values, so statics left over from an earlier scene load are
        // reset.
        pNumOpen = 0;
        mLeaving = false;
        MAX_OPEN = 2;
        pAllowClicks = false;
        // Child "Main" is the part turned during the exit rotation.
        mRotationTransform = transform.Find("Main");

    }

    // Use this for initialization
    public virtual void Start()
    {
        Debug.Log("CnBaseItemBehavior.Start()");
        mCnBase         = (CnBase)_MainSceneObj.GetComponent("CnBase");

        //this is neccessary because if we're playing backwards, unity thinks we're already at frame 0, but sometime that's not true.
        animation["Reveal"].speed = -1;
        // Each tile draws its own wait, so the tiles' idle highlights drift apart.
        mIdleTargetTime = AnimIdleTime + UnityEngine.Random.Range(-2f, 4f);
    }

    /// <summary>
    /// Each frame handles three separate phases: finishing a flip, idle highlighting, and the exit
    /// rotation followed by the move.
    /// </summary>
    void Update()
    {
        //use a Boolean to kick off the animation.
        if (mFlipping)
        {
            if (animation.IsPlaying("Reveal"))
            {
                // A backward flip from HideItem has run past frame 0. The tile is rewound to 0 so
                // it rests closed, its open count is released, and CnBase is told; CnBase drops
                // the ID from mOpenSquares and, after a match, calls ExitScreen.
                if (animation["Reveal"].time < 0 && animation["Reveal"].speed == -1)
                {
                    animation.Stop();
                    animation["Reveal"].time = 0;

                    Debug.Log("got FlipBackEnd " + gameObject.name);
                    mFlipping = false;
                    pNumOpen --;
                    mCnBase.SendMessage("OnItemHide", _ID);
                }
                else if (animation["Reveal"].speed == 1 &&
                         animation["Reveal"].time >= animation["Reveal"].length)
                {
                    // A forward flip has reached its end. CnBase then plays this tile's VO, and
                    // the end of that VO triggers CompareItems.
                    animation.Stop();
                    mFlipping = false;
                    Debug.Log("got RevealEnd " + gameObject.name);

                    mCnBase.SendMessage("OnItemReveal", _ID);
                }
            }
            else // just continue ignore
            {
                // The clip stopped before the checks above saw its end, so the direction comes
                // from speed alone: 1 completes a reveal and -1 completes a hide, sending the same
                // messages as above.
                if (animation["Reveal"].speed == 1)
                {
                    mFlipping = false;
                    Debug.Log("got RevealEnd " + gameObject.name);

                    mCnBase.SendMessage("OnItemReveal", _ID);
                }
                else
                {
                    animation["Reveal"].time = 0;

                    Debug.Log("got FlipBackEnd " + gameObject.name);
                    mFlipping = false;
                    pNumOpen --;
                    mCnBase.SendMessage("OnItemHide", _ID);
                }
            }
        }

        if (IsRollOver)
        {
            ResetIdleAnim();
        }
        else
        {
            CheckIdleAnim();
        }

        if (mLeaving)
        {
            if (mRotating)
            {
                // Negative angles are moved into 0–360, the range localEulerAngles reports. For
                // example, -90 becomes 270, so the rounded comparison with cur can match.
                int ang = mRotAngle[_ID];
                if (mRotationTransform)
                {
                    if(ang < 0)
                    {
                        ang = 360 + ang;
                    }
                    Vector3 targetEulerAngle = Vector3.up * ang;
                    int target = Mathf.RoundToInt(targetEulerAngle.y);

                    Vector3 curEuler = mRotationTransform.localEulerAngles;
                    int cur = Mathf.RoundToInt(curEuler.y);

                    if (target == cur)
                    {
                        mRotating = false;
                        PlayExitAnim();
                        Debug.Log("reached target vector, stop rotating");
                    }
                    else
                    {
                        // Each frame covers deltaTime*4 of the remaining angle, so the turn slows
                        // near the target. Rounding to whole degrees lets it finish.
                        Vector3 euler = Vector3.Lerp(mRotationTransform.localEulerAngles, Vector3.up * ang, Time.deltaTime * 4);
                        mRotationTransform.localEulerAngles = euler;
                    }
                }
            }
            else
            {
                // Move phase. Only x and z are checked against the 0.05 tolerance.
                Vector3 target = mSwimDest[_ID];
                const float stopDistance = 0.05f;
                float tX = target.x;
                float cX = transform.position.x;
                float tZ = target.z;
                float cZ = transform.position.z;

                if (Mathf.Abs(tX - cX) <= stopDistance &&
                    Math.Abs(tZ - cZ) <= stopDistance)
                {
                    mLeaving = false;

                    animation.Stop();

                    Debug.Log("reached target location, stop moving");

                    // CnBase.RevealSquare plays that slot's animation and counts it; the ninth
                    // reveal ends the lesson.
                    mCnBase.SendMessage("RevealSquare", _ID);

                    animation.Stop();
                    // Stops the looping exit sound started in ExitScreen.
                    if (mExitSndCh != null)
                    {
                        mExitSndCh.Stop();
                        mExitSndCh = null;
                    }
                }
                else
                {
                    // Each frame covers deltaTime*1.5 of the remaining distance, about 2.5% at 60
                    // fps. The approach slows and stops once inside the tolerance.
                    transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 1.5f);
                }
            }
        }
    }//end of Update

    /// <summary>
    /// CnBase.SetUpItems calls this once per tile. inContent needs a "Host" VO entry and an "85x85"
    /// image entry, or the lookups throw.
    /// </summary>
    public virtual void AddContent(CmPairItem inContent, Texture inTexture, AudioClip inVO)
    {
        mLeaving = false;
        mPairID           = inContent.pPairID;
        mContentVOName    = ((List<string>)((Dictionary<string, CmStringList>)inContent.pVo)["Host"])[0];
        mContentTextureName = ((Dictionary<string, string>)inContent.pImage)["85x85"];
        mContentTexture   = inTexture;
        mContentVoClip    = inVO;

        //Puts the texture materials to the specific ducky items
        Transform iconObject = this.transform.Find("DuckyIcon");
        // Needs a child named "DuckyIcon" that has a renderer.
        iconObject.renderer.material.mainTexture = mContentTexture;
    }

    public virtual void AddSFX(AudioClip rollover, AudioClip flip, AudioClip exitScreen)
    {
        mSndRollover   = rollover;
        mSndFlip       = flip;
        mSndExitScreen = exitScreen;
    }

    //---------------------------------------------------------------------
    //called by CompareItems
    public int getPairID()
    {
        // CnBase.CompareItems treats two open tiles as a match when their pair IDs are equal.
        return mPairID;
    }

    //---------------------------------------------------------------------
    //called by CnBase.OnItemReveal
    public AudioClip GetVO()
    {
        return mContentVoClip;
    }

    /// <summary>
    /// A click is refused while input is gated, while the tile is leaving, when the same frame
    /// already handled a UI click, or when MAX_OPEN tiles are already open. A tile that is already
    /// open (speed 1) ignores it.
    /// </summary>
    public virtual void OnMouseUp()
    {
        if (pAllowClicks == false)
        {
            return;
        }

        if (mLeaving)
        {
            return;
        }

        // It possible get into two click event, one is from OnMouseUp() the other is NGUI
        if (UiInterface.mClickProcessedFrame == Time.frameCount)
        {
            return;
        }

        mRollover = false;
        IsRollOver = false;
        // Speed -1 marks a closed tile; Start and HideItem set it.
        if (animation["Reveal"].speed == -1)
        {
            Debug.Log("Num Open: " + pNumOpen);
            if (pNumOpen >= MAX_OPEN)
            {
                Debug.Log("Can't flip item, " + pNumOpen + " are all ready open");
                return;
            }
            else
            {
                pNumOpen++;
                mFlipping            = true;
                animation["Reveal"]. speed = 1f;
                animation.Play("Reveal");
                SnChannel.Play(mSndFlip, "SFX_Pool", true, this.gameObject);
            }
        }
    }//end of OnMouseUp


    //---------------------------------------------------------------------
    public void HideItem()
    {
        // Only an open tile flips back. Starting at the clip's length with speed -1 plays it in
        // reverse, and Update completes the hide.
        if (animation["Reveal"].speed == 1)
        {
            mFlipping            = true;
            animation["Reveal"].time  = animation["Reveal"].length;
            animation["Reveal"].speed = -1f;
            animation.Play("Reveal");
        }
    }

    /// <summary>
    /// The hover highlight loops until OnMouseExit. It is skipped during a flip so it does not cut
    /// off the Reveal clip.
    /// </summary>
    public virtual void OnMouseEnter()
    {
        if (mCnBase.mGameOver)
        {
            return;
        }
       
        if (pAllowClicks == false)
        {
            return;
        }

        if (mLeaving)
        {
            return;
        }

        if (!mFlipping)
        {
            animation["Highlight"].wrapMode = WrapMode.Loop;
            animation.Play("Highlight");
            SnChannel.Play(mSndRollover, "SFX_Pool", true, this.gameObject);
            mRollover = true;
            IsRollOver = true;
        }
    }

    public virtual void OnMouseExit()
    {
        if (mFlipping)
        {
            return;
        }

        if (mRollover)
        {
            // Stops every clip on this object, the highlight included.
            animation.Stop();
            mRollover = false;
            IsRollOver = false;
        }
    }

    void OnEndAnim(AnimationEvent inEvent)
    {
    }//end of OnEndAnim


    public virtual void ExitScreen()
    {
        // Update first turns the tile, then moves it. mLeaving also blocks clicks, hover and idle
        // highlights. The looping sound's channel is kept so it can be stopped on arrival.
        mLeaving   = true;
        mRotating  = true;

        SnSettings mSndSettings = new SnSettings();

        mSndSettings._Loop = true;
        mExitSndCh = SnChannel.Play(mSndExitScreen, mSndSettings, true);
    }

    //this method is empty because it's different for each item.
    public virtual void PlayExitAnim()
    {
        
    }
    // Using difference glowing shader
    public void GlowObject(Color ObjColor, String ObjShader, bool ChangeGlow, int Idx)
    {
        // Only the first Renderer found on this object or its children changes, and Idx must be a
        // valid material index.
        Component r = GetComponentInChildren(typeof(Renderer));
        
        if (r != null)
        {
            if (ChangeGlow)
            {
                if (HighlightMaterial != null)
                {
                    // With ChangeGlow, the colour goes into the global _HighlightColor property
                    // and the shader is swapped by name. Without it, the material colour is tinted
                    // instead.
                    Shader.SetGlobalColor("_HighlightColor", ObjColor);

                    // Saved only the first time, so repeated glows keep the real original.
                    if (mShaders == null)
                    {
                        mShaders = ((Renderer)r).materials[Idx].shader;
                    }                        

                    ((Renderer)r).materials[Idx].shader = Shader.Find(ObjShader);
                }
            }
            else
            {
                ((Renderer)r).materials[Idx].color = ObjColor;
            }
        }
    }
    // Restore to original texture
    public void RemoveGlow(bool ChangeGlow, int Idx)
    {
        Component r = GetComponentInChildren(typeof(Renderer));

        if (r != null)
        {
            if (ChangeGlow)
            {
                // Resetting the global colour affects every material that reads _HighlightColor.
                Shader.SetGlobalColor("_HighlightColor", Color.white);

                if (HighlightMaterial != null)
                {
                    if (mShaders != null)
                    {
                        ((Renderer)r).materials[Idx].shader = mShaders;
                    }
                }
            }
            else
            {
                ((Renderer)r).materials[Idx].color = Color.white;
            }
        }
    }

    /// <summary>
    /// Time is counted only while the tile is idle. After the wait, Highlight plays once with the
    /// rollover sound. When the clip is within 0.2 s of its end, a new random wait begins.
    /// </summary>
    public void CheckIdleAnim()
    {
        // Game Over
        if (mCnBase.mGameOver)
        {
            return;
        }

        if (mLeaving)
        {
            return;
        }

        if (mFlipping)
        {
            return;
        }

        if (!mIdleAnim)
        {
            mIdleAnimTimer += Time.deltaTime;

            if (mIdleAnimTimer >= mIdleTargetTime)
            {
                mIdleAnim = true;

                animation["Highlight"].wrapMode = WrapMode.Once;
                animation.Play("Highlight");
                SnChannel.Play(mSndRollover, "SFX_Pool", true, this.gameObject);
            }
        }
        else if (animation["Highlight"].time >= animation["Highlight"].length - 0.2f)
        {
            ResetIdleAnim();
        }
        
    }

    public void ResetIdleAnim()
    {
        mIdleTargetTime = AnimIdleTime + UnityEngine.Random.Range(-2f,4f);
        mIdleAnimTimer = 0.0f;
        mIdleAnim = false;
    }
}//end of class
