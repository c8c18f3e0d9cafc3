/*
 * Holds one picked grocery item; GetNumPlaced asks the cart menu how many of its slots already
 * show this item's texture.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GrFoodSelection
{
	public GrFoodType mType;
	public int mIndex;
	public Texture mTexture;
	public Vector2 mPos;
	public bool mEnough;
	public AudioClip mNameSound;
    public AudioClip mNameSoundS;
    public UiCartMenu mCartMenu;


    public int GetNumPlaced()
    {
        return mCartMenu.GetNumPlaced(mTexture);
    }


    /// <summary>
    /// For example type CANDY with index 2 gives CANDY_2.
    /// </summary>
    public override string ToString()
    {
        return mType.ToString() + "_" + mIndex.ToString(); 
    }
}
