using System;
using UnityEngine;

public class RsBundle
{
	// optional, used if the asset bundle asset is just a pseudo bundle
	// -- i.e. not an actual file, but currently an object instance
	// paired with an array of mainAssets representative of the instance's
	// file contents
	private PseudoBundle mPseudoBundle;

	private AssetBundle mAssetBundle;
	private string mBundleFile;
	private int mBundleIndex = -1;

	public string name
	{
		// With no real bundle, every member falls to the pseudo bundle, so one created with
		// neither throws here and in each loader.
		get { return (mAssetBundle != null) ? mAssetBundle.name : mPseudoBundle.name; }
	}

	public UnityEngine.Object mainAsset
	{
		get	{ return (mAssetBundle != null) ? mAssetBundle.mainAsset : mPseudoBundle.mainAsset; }
	}

	public UnityEngine.Object Load( string name )
	{
		return (mAssetBundle != null) ? mAssetBundle.Load( name ) : mPseudoBundle.Load( name );
	}

	public UnityEngine.Object Load( string name, Type type )
	{
		return (mAssetBundle != null) ? mAssetBundle.Load( name, type ) : mPseudoBundle.Load( name, type );
	}

	public UnityEngine.Object[] LoadAll( Type type )
	{
		return (mAssetBundle != null) ? mAssetBundle.LoadAll( type ) : mPseudoBundle.LoadAll( type );
	}

	public UnityEngine.Object[] LoadAll()
	{
		return (mAssetBundle != null) ? mAssetBundle.LoadAll() : mPseudoBundle.LoadAll();
	}

	public void	Unload()
	{
		Unload( false );
	}

	public void	Unload( bool unloadAllLoadedObjects )
	{
		if( mAssetBundle != null )
		{
			// Only bundles created with a file and index are released; for real bundles the flag
			// is ignored.
			if(( mBundleFile != null ) && ( mBundleIndex != -1 ))
			{
				WiiDVDFile.UnloadAssetBundle( mBundleFile, mBundleIndex );
				// Clearing it makes a second Unload do nothing.
				mAssetBundle = null;
			}
		}
		else if( mPseudoBundle != null )
		{
			mPseudoBundle.Unload( unloadAllLoadedObjects );
		}
	}

	// reference only! don't Unload this!
	public static RsBundle CreateReference( PseudoBundle inBundle )
	{
		RsBundle newBundle = new RsBundle();
		newBundle.mPseudoBundle = inBundle;
		return newBundle;
	}
	
	// reference only! don't Unload this!
	public static RsBundle CreateReference( AssetBundle inBundle )
	{
		RsBundle newBundle = new RsBundle();
		newBundle.mAssetBundle = inBundle;
		return newBundle;
	}

	/// <summary>
	/// The only factory whose real bundle Unload releases.
	/// </summary>
	public static RsBundle CreateReference( AssetBundle inBundle, string inBundleFile, int inBundleIndex )
	{
		RsBundle newBundle = new RsBundle();
		newBundle.mAssetBundle = inBundle;
		newBundle.mBundleFile = inBundleFile;
		newBundle.mBundleIndex = inBundleIndex;
		return newBundle;
	}
}
