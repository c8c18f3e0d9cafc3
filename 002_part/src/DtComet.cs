/*
 * Flies a comet from star to star and draws the connecting line behind it. DtDotsMain calls SetLR
 * to begin a line, then MoveComet for each correct star. Targets given while a leg is under way
 * wait in mQueue and are taken one per arrival. On each arrival the star named "Dot0" plus pPos
 * stops spinning. When the queue is empty, the comet circles the last target and sends
 * CometDoneMoving to DtDotsMain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DtComet : MonoBehaviour {

	private List<GameObject> mLR;
	private DtDotsMain mDtMain;
	private bool mOrbit;
	private bool mMoving;
	private Vector3 mDest;
	private int mCurLR = -1;
	private int mNumVertices;
    private bool mAddVertex;
	private float mRadAngle;
	private float mRadIncrement;
	private bool mDrawLine;
	private LineRenderer mLineRenderer;
	private TrailRenderer mTrailRenderer;
	private Queue<Vector3> mQueue;
	/// <summary>
	/// The angle grows by 2π/mRotTime per Update, so one full orbit takes 100 frames.
	/// </summary>
	private float mRotTime = 100f;	//seconds
	public int pPos = -1;

	// Use this for initialization
	void Start () {
		mDtMain = (DtDotsMain) GameObject.Find("PfDtMain").GetComponent("DtDotsMain");
		mRadAngle = 0f;
		mRadIncrement = 2 * Mathf.PI/mRotTime;
		mQueue = new Queue<Vector3>();
		mLR = new List<GameObject>();
	}
	
	// Update is called once per frame
	void Update () {
		if( mMoving ) {
			float tolerance = 0.1f;		
			float xDest = mDest.x;
			float xObjPos = transform.position.x;
			float yDest = mDest.y;
			float yObjPos = transform.position.y;
			float zDest = mDest.z;
			float zObjPos = transform.position.z;
			// Lerp never lands exactly on the target, so arrival means every axis is within 0.1.
			if ( Mathf.Abs(xDest - xObjPos) <= tolerance && Mathf.Abs(yDest - yObjPos) <= tolerance
				&& Mathf.Abs (zDest - zObjPos) <= tolerance ) {

				GameObject dot = GameObject.Find("Dot0" + pPos);
				DtStar star = (DtStar) dot.GetComponent("DtStar");
				star.StopSpin();

				if( mQueue.Count == 0 ) {
					mMoving = false;
					mOrbit = true;
					Debug.Log("reached target location, stop moving");
					mDtMain.SendMessage("CometDoneMoving");
				} else {
					// Clearing mMoving first makes MoveComet start the queued leg instead of
					// queuing it again; the queued target is taken as the next star index, with
					// the current target as its start point.
					mMoving = false;
					pPos++;
					MoveComet( mQueue.Dequeue(), pPos, mDest );
				}
			} else {
				// Covers deltaTime*2 of the remaining gap per frame, about 3% at 60 fps, so the
				// comet slows as it nears.
				transform.position = Vector3.Lerp(transform.position, mDest, Time.deltaTime * 2.0f);
				if( mDrawLine ) {
					// The first frame of a leg adds a vertex that then follows the comet, so the
					// line grows behind it.
					if( mAddVertex ) {
						mNumVertices++;
						mLineRenderer.SetVertexCount(mNumVertices);
						mAddVertex = false;
					}
					mLineRenderer.SetPosition(mNumVertices - 1, transform.position);
				}
			}
		} else if( mOrbit ){
			float xPos = 1.1f * Mathf.Cos(mRadAngle);
			float yPos = 1.1f * Mathf.Sin(mRadAngle);
			mRadAngle += mRadIncrement;
			transform.position = new Vector3(xPos + mDest.x, yPos + mDest.y, transform.position.z);
		}

	}

	public void MoveComet( Vector3 inDest, int pos, Vector3 prevPos ) {
		Vector3 newDest = new Vector3(inDest.x, inDest.y, 0.5f);
		Vector3 newPrev = new Vector3(prevPos.x, prevPos.y, 0.5f);
		if( mMoving ) {
			mQueue.Enqueue (newDest);
		} else {
			mOrbit = false;
			pPos = pos;
			mDest = newDest;
			mMoving = true;
			mDrawLine = true;
			mAddVertex = true;

			// Star 0 gets a single fixed vertex and moves the line object there; drawing starts
			// with the next leg, whose vertex at newPrev joins the previous star.
			if( pos == 0 ) { //start of new line
				Debug.Log ("set up LineRenderer vertex 0");
				mDrawLine = false;
				mNumVertices ++;
				mLineRenderer.SetVertexCount (mNumVertices);
				mLineRenderer.SetPosition (mNumVertices - 1, newDest);
				mLR[mCurLR].transform.position = newDest;
			} else {
				mNumVertices ++;
				mLineRenderer.SetVertexCount(mNumVertices);
				mLineRenderer.SetPosition(mNumVertices - 1, newPrev);
			}
		}
	}
	
	public void StopOrbit( ) {
		mOrbit = false;
	}

	public void FadeOut( ) {
		DtFadeObj fadeObj = (DtFadeObj)(gameObject.GetComponent("DtFadeObj"));
		// An empty message name means DtFadeObj sends no callback when these fades finish.
		fadeObj.FadeOut(mDtMain, "", "comet");

		for( int i = 0; i < mLR.Count; i ++ ) {
			LineRenderer lr = (LineRenderer) mLR[i].GetComponent(typeof(LineRenderer));
			DtFadeObj fade = (DtFadeObj)lr.GetComponent("DtFadeObj");
			fade.FadeOut(mDtMain, "", "line");
		}

		//turn off sparkle particles
		ParticleEmitter parts = (ParticleEmitter) GameObject.Find("PfPrtCometSparkle").GetComponent("EllipsoidParticleEmitter");
		parts.emit = false;
	}

	/// <summary>
	/// Starts a new line: appends it, makes it current, resets the vertex count and gives both ends
	/// one fixed color.
	/// </summary>
	public void SetLR( GameObject inLR ) {
		mLR.Add (inLR);
		mCurLR ++;
		mNumVertices = 0;
		mLineRenderer = (LineRenderer) mLR[mCurLR].GetComponent(typeof(LineRenderer));

		mLineRenderer.SetColors(new Color(0.972549f, 1.0f, 0.8156863f, 1.0f), new Color(0.972549f, 1.0f, 0.8156863f, 1.0f));
	}


}
