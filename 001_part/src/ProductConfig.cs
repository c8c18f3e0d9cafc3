/*
 * Static settings for level loading and the reset screen: how many additive levels each named
 * level has, plus the size, centred position and texture names of the reset screen. Each read of
 * the texture names picks a new random pair of neighbouring entries from a fixed list.
 */
using UnityEngine;

public class ProductConfig
{
	static int mResetFadeTime;
	static Vector2 mResetTextureSize;
	static string[] mTexturesUsed = new string[2];

	public static int pResetFadeTime {
		get { return mResetFadeTime; }
	}

	public static Vector2 pResetTextureSize {
		get { return mResetTextureSize; }
	}

	public static Vector2 pResetTexturePosition {
		get {
			// Centres the texture: a 640x480 screen with a 128x64 texture gives (256, 208).
			// Screen.width / 2 uses integer division, so a width of 641 also gives 320.
			return new Vector2(Screen.width / 2 - mResetTextureSize.x / 2, Screen.height / 2 - mResetTextureSize.y / 2);
		}
	}

	public static string[] pResetTextureNames {
		// Every read re-rolls the pair and returns the same shared array, so a caller that keeps
		// the array sees it change on later reads.
		get { return GetResetTextures(); }
	}

	public static int GetAdditiveLevelCount(string inLevel)
	{
		if (inLevel == "Neighborhood") {
			return 2;
		} else if (inLevel == "Petland") {
			return 2;
		} else if (inLevel == "Town") {
			return 2;
		} else if (inLevel == "Jungle") {
			return 2;
		} else if (inLevel == "Beach") {
			return 2;
		} else if (inLevel == "CutScene_Opening") {
			return 1;
		} else if (inLevel == "CutScene_Ending") {
			return 1;
		} else if (inLevel == "CutScene_EndingNoVO") {
			return 1;
		} else {
			// Any level name not listed here gets 0.
			return 0;
		}
	}

	private static string[] GetResetTextures()
	{
		string[] possibleTextures = new string[]
		{
			"images/Cow201.tpl",
			"images/Cat201.tpl",
			"images/Bunny202.tpl",
			"images/Dog202.tpl",
			"images/Monkey202.tpl"
		};
		// The integer overload excludes its upper bound, so index1 falls in 0..4.
		int index1 = Random.Range(0, possibleTextures.Length);
		int index2 = index1 + 1;

		// Wraps around, so the last entry pairs with the first.
		if (index2 >= possibleTextures.Length) {
			index2 = 0;
		}

		mTexturesUsed[0] = possibleTextures[index1];
		mTexturesUsed[1] = possibleTextures[index2];

		return mTexturesUsed;
	}
}
