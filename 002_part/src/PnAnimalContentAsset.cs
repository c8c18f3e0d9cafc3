/*
 * Pairs a tile's content texture with its voice-over clip.
 */
using UnityEngine;

public class PnAnimalContentAsset
{
	public Texture	tex;
	public AudioClip voClip;
	
	public PnAnimalContentAsset( Texture inTex, AudioClip inVoClip )
	{
		tex		= inTex;					voClip	= inVoClip;
	}
};
