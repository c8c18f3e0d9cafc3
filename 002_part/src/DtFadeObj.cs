/*
 * Fades a renderer's material alpha toward 1 with FadeIn or toward 0 with FadeOut, carrying an
 * optional UiText label's alpha along. On arrival it sends the message name to the listener with a
 * DtFadeTarget naming this object and the type string. An empty message name skips the callback.
 */
using UnityEngine;

public class DtFadeTarget {
	public GameObject pObj;
	public string pType;
	
	public DtFadeTarget(GameObject inObj, string inType) {
		pObj = inObj;
		pType = inType;
	}
}

public class DtFadeObj : MonoBehaviour {
	
	MonoBehaviour	mListener;
	string			mMsg;
	float			mFadeInAlpha = 1f;
	float			mFadeOutAlpha;
	Color			mCurTarget;
	bool			mFade;
	
	UiText			mTxt;
	
	string			mType;

	public float _FadeRate = 0.3f;
	public float _Tolerance = 0.02f;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if( mFade ) {
			Color clr = renderer.material.color;
			// Lerp closes deltaTime*_FadeRate of the gap per frame, about 0.5% at 60 fps, so the
			// tolerance is what ends a fade.
			if ( Mathf.Abs (clr.a - mCurTarget.a) <= _Tolerance ) {
				mFade = false;
				// The label is dropped at the end of each fade, so SetUiText must come before each
				// fade that should carry it.
				mTxt = null;
				if( mMsg != "" ) {
					DtFadeTarget t = new DtFadeTarget(gameObject, mType);
					mListener.SendMessage (mMsg, t);
				}
			} else {
				renderer.material.color = Color.Lerp(renderer.material.color, mCurTarget, Time.deltaTime * _FadeRate);
				//also fade the attached label
				if( mTxt != null ) {
					Color newClr = mTxt.GetBlendColor();
					newClr.a = renderer.material.color.a;
					mTxt.SetBlendColor(newClr);
				}
				
			}
		}
	}

	public void SetUiText( UiText inTxt ) {
		mTxt = inTxt;
	}

	public void ClearUiText( ) {
		mTxt = null;
	}

	public void FadeIn( MonoBehaviour inListener, string inMsg, string inType ) {
		mListener = inListener;
		mMsg = inMsg;
		mType = inType;
		// Only the alpha changes; the target keeps the material's current RGB.
		mCurTarget = renderer.material.color;
		mCurTarget.a = mFadeInAlpha;
		mFade = true;
	}
	
	public void FadeOut( MonoBehaviour inListener, string inMsg, string inType ) {
		mListener = inListener;
		mMsg = inMsg;
		mType = inType;
		mCurTarget = renderer.material.color;
		mCurTarget.a = mFadeOutAlpha;
		mFade = true;
	}
}
