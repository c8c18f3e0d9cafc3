/*
 * Holds a fixed array of Unity objects and lets callers fetch them by name or by exact runtime
 * type, in the manner of a loaded asset bundle. Each lookup walks _Objects in order and skips null
 * entries. Names are compared case-insensitively, and the first match is returned. mainAsset is a
 * lookup of _MainAssetName through Load.
 */
using System;
using System.Collections;
using UnityEngine;

public class PseudoBundle : MonoBehaviour {
	public const string RESOURCES_ROOT = "PseudoBundles";
	public UnityEngine.Object[] _Objects;
	public string				_BundlePath="";
	public string				_MainAssetName="";
	public UnityEngine.Object mainAsset {
        get {
			// An empty or null main asset name yields null instead of searching.
			if(_MainAssetName!=null && _MainAssetName != ""){
		        return Load(_MainAssetName);		
			}else{
				return null;
			}
        }
    }

	/// <summary>
	/// Returns the first object whose lowercased name equals the lowercased argument, or null when
	/// none matches.
	/// </summary>
	public UnityEngine.Object Load(string name) {
		string cmp_name = name.ToLowerInvariant();
		foreach(UnityEngine.Object o in this._Objects){
			if(o!=null){
				string obj_name = o.name.ToLowerInvariant();
				if(cmp_name==obj_name){
					if(o.GetType().Equals(typeof(GameObject))){
						GameObject go = (GameObject)o;   // doesn't create hierarchy for the object
		                return go;
					}
	                return o;
				}
			}
        }
        return null;
	}
		
	public UnityEngine.Object Load(string name, System.Type type) {
		string cmp_name = name.ToLowerInvariant();
		foreach(UnityEngine.Object o in this._Objects){
			if(o!=null){

				string obj_name = o.name.ToLowerInvariant();
								
				if(cmp_name==obj_name){
					// With a GameObject or Transform type, a name match that is not a GameObject
					// is skipped and the scan continues. For example, with [Texture "icon",
					// GameObject "icon"] and typeof(Transform), the second object's transform is
					// returned. Any other type, or null, returns the first name match whatever its
					// type.
					if(type!=null){						
						if(type.Equals(typeof(GameObject))){
							GameObject go = o as GameObject;   // doesn't create hierarchy for the object							
			                if(go!=null) return go;
							continue;
						}
						else if(type.Equals(typeof(Transform))){
							GameObject go = o as GameObject;   // doesn't create hierarchy for the object							
			                if(go!=null) return go.transform;
							continue;
						}
					}
	                return o;
				}
			}
        }
        return null;
	}
	
	public UnityEngine.Object[] LoadAll(System.Type type) {
        ArrayList filteredObjects = new ArrayList();
        foreach (UnityEngine.Object o in this._Objects) {
            if (o != null){
				// This is an exact type comparison, so objects of a subclass of the requested type
				// are not included.
				if( o.GetType().Equals(type)){
                    filteredObjects.Add(o);
				}
			}
        }
        return (UnityEngine.Object[]) filteredObjects.ToArray(typeof(UnityEngine.Object));
	}
	
	public UnityEngine.Object[] LoadAll(){
		// Returns the field's own array reference, not a copy.
		return _Objects;
	}

	public void Unload(bool unloadAllLoadedObjects) {
		return;
	}
}
