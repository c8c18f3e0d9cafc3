/*
 * Holds one pet's resource paths, display data and loaded assets. Each path has the form "a/b/c":
 * the first two parts name a bundle and the third names an asset in it. Load fills type, name and
 * accessory paths from the PetData entry matching the prefab and texture paths, and Save writes
 * the name and accessories back to that entry. LoadPetResource and LoadHatResource then turn the
 * paths into assets through CoBundleLoader.
 */
using System;
using UnityEngine;

[Serializable]
public class PSPetData
{
	public Transform _PetPrefab;
	public Texture _Texture;
	public Transform _HatPrefab;
	public Texture _HatTexture;

    public string _Type;
	public bool _Changed = false;
	public string _PfResName = "N/A";
	public string _TexResName = "N/A";

	public string _HatPfResName = "";
	public string _HatTexResName = "";
    public string _Name;

    public void LoadPetResource()
    {
        string[] subParts;

	    // Parts 0 and 1 are rejoined as the bundle name and part 2 is the asset, so "x/y/z" loads
	    // asset z from bundle "x/y".
	    subParts = _PfResName.Split('/');
		_PetPrefab = CoBundleLoader.LoadGameObject(CoBundleLoader.FindBundle(subParts[0]+"/"+subParts[1]),subParts[2]).transform;

        // The length check skips empty texture paths, and a path with any part count other than
        // three leaves _Texture as it was.
        if (_TexResName.Length > 1)
        {
          	subParts = _TexResName.Split('/');
            if (subParts.Length == 3)
                _Texture = CoBundleLoader.LoadTexture(CoBundleLoader.FindBundle(subParts[0] + "/" + subParts[1]), subParts[2]);
        }
    }
    public void LoadHatResource()
    {
        string[] subParts;
        // An empty hat path means no hat, and the hat texture is looked at only after a three-part
        // hat prefab path has loaded.
        if (_HatPfResName.Length > 0)
        {
            subParts = _HatPfResName.Split('/');
            if (subParts.Length == 3)
            {
                _HatPrefab = CoBundleLoader.LoadGameObject(CoBundleLoader.FindBundle(subParts[0] + "/" + subParts[1]), subParts[2]).transform;
                if (_HatTexResName.Length > 1)
                {
                    subParts = _HatTexResName.Split('/');
                    if (subParts.Length == 3)
                    {
                        _HatTexture = CoBundleLoader.LoadTexture(CoBundleLoader.FindBundle(subParts[0] + "/" + subParts[1]), subParts[2]);
                    }
                }
            }
        }
    }
    public bool Load( PetData pd )
    {
        // Entries are matched on both prefab and texture path, so both must be set first; with no
        // match no field changes and false is returned.
        PetDataPet pdp = pd.FindMatch(_PfResName, _TexResName);
        if (pdp == null)
            return false;

        _Type = pdp.Type;
        _Name = pdp.Name;

        _HatPfResName = pdp.AccessoryGeometry;
        // Null accessories become empty strings so the Length checks in LoadHatResource can run on
        // them.
        if (_HatPfResName == null)
            _HatPfResName = "";
        _HatTexResName = pdp.AccessoryTexture;
        if (_HatTexResName == null)
            _HatTexResName = "";

        return true;
    }
    public void SetAdoptedData(string na, string hatres, string hattexresname )
    {
        // An empty name keeps the current one, and the hat assets are cleared so LoadHatResource
        // must run again for the new paths.
        if( na.Length > 0 )
        _Name = na;

        _HatPrefab = null;
        _HatPfResName = "";
        if (hatres != null && hatres.Length > 0)
            _HatPfResName = hatres;

        _HatTexture = null;
        _HatTexResName = "";
        if( hattexresname != null && hattexresname.Length > 0)
            _HatTexResName = hattexresname;
    }
    public void SaveAll( PetDataPet pdp)
    {
        // Marks the data changed and copies every field into the entry, with the accessories set
        // to empty.
        _Changed = true;
        pdp.Geometry = _PfResName;
        pdp.Texture = _TexResName;
        pdp.Name = _Name;
        pdp.Type = _Type;
        pdp.AccessoryGeometry = "";
        pdp.AccessoryTexture = "";
    }
    public void Save( PetData pd )
    {
        // Finds the same entry Load used, by prefab and texture path, and writes back only the
        // name and accessories.
        PetDataPet pdp = pd.FindMatch(_PfResName, _TexResName);
        pdp.Name = _Name;
        pdp.AccessoryGeometry = _HatPfResName;
        pdp.AccessoryTexture = _HatTexResName;
    }

}
