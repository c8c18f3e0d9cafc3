/*
 * Keeps one scene-wide registry of objects that carry PseudoBundle components and finds a bundle
 * by path. The registry instance is set in Awake or, failing that, found lazily by looking up a
 * GameObject named BUNDLE_OBJECT_NAME. AddBundle appends to _BundleObjects, and GetBundle scans
 * that array in order and returns the first match.
 */
using System;
using UnityEngine;

public class BundleCollection : MonoBehaviour{
	private const string BUNDLE_OBJECT_NAME = "PseudoBundles";
	/// <summary>
	/// Set by Awake; GetInstance only searches the scene while this is still null.
	/// </summary>
	public static BundleCollection mInstance;
	public GameObject[] _BundleObjects;
	
	void Awake() {
		mInstance = this;
	}

	//create game object with bundle and add it to the list
	public void AddBundle(GameObject inBundle){
		if(_BundleObjects==null){
			_BundleObjects = new GameObject[1];
			_BundleObjects[0] = inBundle;
		}else{
			// The array grows by exactly one slot on each call, so each add copies the whole
			// array.
			Array.Resize(ref _BundleObjects, _BundleObjects.Length+1);
			_BundleObjects[_BundleObjects.Length-1] = inBundle;		
		}

	}

	public static BundleCollection GetInstance (){
		if(mInstance == null){
			GameObject obj = GameObject.Find(BUNDLE_OBJECT_NAME);
			if(obj!=null){
				// If the named object exists but has no BundleCollection component, this stays
				// null and GetBundle logs the missing-instance error.
				mInstance = (BundleCollection)obj.GetComponent(typeof(BundleCollection));
			}
		}
		return mInstance;
	}
	
	public static PseudoBundle GetBundle(string inPath)
	{
		BundleCollection inst = GetInstance();
		if(inst!=null){
			if(inst._BundleObjects!=null){
				// Both sides are lowercased, so matching ignores case.
				string searchPath = inPath.ToLowerInvariant();
				foreach(GameObject obj in inst._BundleObjects){
					if(obj!=null){
						PseudoBundle bundle = (PseudoBundle)obj.GetComponent(typeof(PseudoBundle));
						if(bundle!=null){
							if(bundle._BundlePath!=null){
								string bundlePath = bundle._BundlePath.ToLowerInvariant();
								// This is a substring test, not equality, so searching "menu"
								// matches a path such as "ui/menu/main". The first matching bundle
								// in array order wins.
								if(bundlePath.Contains(searchPath)){
									return bundle;
								}
							}
						}else{
							Debug.LogError(".................................................NO BUNDLE ON OBJECT!");
						}
					}
				}
			}else{
				Debug.LogError(".................................................NO BUNDLE OBJECTS IN COLLECTION!");
			}
		}else{
			Debug.LogError(".................................................NO BUNDLE COLLECTION INSTANCE!");
		}
		// Reached when nothing matches, and also after any of the logged errors.
		return null;
	}

}
