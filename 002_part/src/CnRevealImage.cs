/*
 * Holds the picture under the tiles and its rhyme. CnBase sets the saved index at start, plays
 * GetRhyme on a win, and stores GetNextIndex for the next run.
 */
using UnityEngine;

public class CnRevealImage : MonoBehaviour
{
    public Texture[]   _RevealImageList;
    public AudioClip[] _RevealRhymesList;

    private int     mImageIndex = 0;
    private Texture mCurrentRevealImage = null;

    // Use this for initialization
    void Start()
    {
    }

	// Update is called once per frame
	void Update()
    {
    }

    public void SetRevealImage(int idx)
    {
        // A saved index out of range falls back to image 0.
        if (idx >= _RevealImageList.Length)
        {
            idx = 0;
        }

        mImageIndex = idx;

        if (_RevealImageList.Length > 0)
        {
            mCurrentRevealImage = _RevealImageList[mImageIndex];
            renderer.materials[1].mainTexture = mCurrentRevealImage;
        }
    }

    public int GetNextIndex()
    {
        // Wraps around; for example, with three images index 2 becomes 0.
        mImageIndex++;
        if (mImageIndex >= _RevealImageList.Length)
        {
            mImageIndex = 0;
        }

        return mImageIndex;
    }

    public AudioClip GetRhyme()
    {
        // The rhyme list is read in parallel with the image list.
        return _RevealRhymesList[mImageIndex];
    }
}
