/*
 * Queues up to ten text-to-texture render requests and replays them in OnPreRender, before the
 * camera this component sits on renders. Each request sets its GUIText's text and alignment, then
 * renders it into the target texture. Requests live in a fixed pool of reusable records, and the
 * count resets after each flush, so each queued request renders once.
 */
using UnityEngine;

public class DelayedRenderData
{
    public Camera mCam = null;
    public GUIText mGuitext = null;
    public RenderTexture mInTexture = null;
    public GUITexture mBkgTexture = null;
    public string mText = null;
    public TextAlignment mTextAlignment;

    public void DoRender()
    {          
        mGuitext.text = mText;        
        mGuitext.alignment = mTextAlignment;        
        UtUtilities.TextRenderTexture(mCam, mGuitext, mInTexture, mBkgTexture);
        Debug.Log("Rendering delayed text render");
    }
}

public class GrTextDelayRenderer :  MonoBehaviour
{
    /// <summary>
    /// Slots are created lazily in AddDelayedRender and then reused, so only the first
    /// mNumDelayedIndex entries hold current requests.
    /// </summary>
    DelayedRenderData[] mRenderList = new DelayedRenderData[10];
   int mNumDelayedIndex = 0;

    void OnPreRender()
    {
        if (mNumDelayedIndex > 0)
        {            
            for (int i = 0; i < mNumDelayedIndex; i++)
            {                
                mRenderList[i].DoRender();              
            }           
            mNumDelayedIndex = 0;
        }  
    }

    public void AddDelayedRender(Camera cam, GUIText guitext, string intext, TextAlignment textAlignment, RenderTexture inTexture, GUITexture bkgTexture)
    {        
        // An eleventh request before the next flush is dropped and logged rather than queued.
        if (mNumDelayedIndex < 10)
        {
            if (mRenderList[mNumDelayedIndex] == null)
                mRenderList[mNumDelayedIndex] = new DelayedRenderData();
            mRenderList[mNumDelayedIndex].mCam = cam;
            mRenderList[mNumDelayedIndex].mGuitext = guitext;
            mRenderList[mNumDelayedIndex].mInTexture = inTexture;
            mRenderList[mNumDelayedIndex].mBkgTexture = bkgTexture;
            mRenderList[mNumDelayedIndex].mText = intext;
            mRenderList[mNumDelayedIndex].mTextAlignment = textAlignment;
            mNumDelayedIndex++;
        }
        else
            Debug.LogError("DelayedRender Data overflow");
        
    }
}
