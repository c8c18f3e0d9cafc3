using UnityEngine;

/// <summary>
/// One cell of a catacomb room's grid: the floor piece built on it, the decoration and the item
/// that stand on it, whether it can be walked on, its state in the room's game, the textures its
/// floor can show, and the highlight and flash bookkeeping SubGrid keeps for it. Objects named by a
/// string are copies of the level's object of that name (or of the copy the grid manager made of
/// it from the level's bundle), else of the resource of that name.
/// </summary>
[System.Serializable]
public class GridNode
{
    /// <summary>
    /// Most textures a floor can take; more are dropped.
    /// </summary>
    private const int MAX_TEXTURES = 4;

    public GameObject _floorObj;
    public string _floorID;
    public GameObject _decorObj;
    public GameObject _itemObj;
    /// <summary>
    /// An extra animation played beside the item.
    /// </summary>
    public GameObject _auxAnim;

    /// <summary>
    /// 1 when the cell can be stepped on.
    /// </summary>
    public int _walkable;
    /// <summary>
    /// 0 while nothing is built on the cell; 1 for floor and walls, 2 + type for terrain pieces.
    /// </summary>
    public int _filled;
    /// <summary>
    /// 0 to walk onto the cell, 1 to hop onto it.
    /// </summary>
    public int _walkType;
    public int _hitcount;
    public float _elevation;
    public GGNODESTATE _gameState;

    /// <summary>
    /// The pattern step this cell shows, and the sound named for its colour.
    /// </summary>
    public int _step;
    public string _audio;

    public string[] _textureID;
    public Texture[] _textures;
    public int _numTextures;
    public int _currentTexture;
    /// <summary>
    /// Time in ms at which a shifted texture goes back to texture 0; 0 when none is held.
    /// </summary>
    public float _resetTextureTime;

    public bool _hiLiteSet;
    public float _hiLiteTimer;
    public bool _flashHiLiteSet;
    public bool _flashStateHL;
    public float _flashLoopInterval;
    public float _flashLoopTimer;
    public int _flashLoopTimes;
    /// <summary>
    /// The floor's shaders saved while it is highlighted, by renderer and material.
    /// </summary>
    public Shader[][] _shaders;

    public GridNode()
    {
        _textureID = new string[MAX_TEXTURES];
        _textures = new Texture[MAX_TEXTURES];
        Init();
    }

    /// <summary>
    /// Sets the cell back to empty ground: off, not walkable, nothing filled, no textures and no
    /// highlight. Objects already built on it stay.
    /// </summary>
    public void Init()
    {
        _walkable = 0;
        _filled = 0;
        _walkType = 0;
        _hitcount = 0;
        _elevation = 0.0f;
        _gameState = GGNODESTATE.eOff;
        _step = 0;
        _audio = null;
        ClearTextures();
        _hiLiteSet = false;
        _hiLiteTimer = 0.0f;
        _flashHiLiteSet = false;
        _flashStateHL = false;
        _flashLoopInterval = 0.0f;
        _flashLoopTimer = 0.0f;
        _flashLoopTimes = 0;
        _shaders = null;
    }

    /// <summary>
    /// Builds the cell's floor piece as a copy of the given object, replacing any built before.
    /// </summary>
    public void Create(ref GameObject prefab, Vector3 pos, Quaternion rot)
    {
        if (_floorObj != null)
        {
            Object.Destroy(_floorObj);
        }
        _floorObj = (GameObject)Object.Instantiate(prefab, pos, rot);
        _floorID = prefab.name;
        _shaders = null;
    }

    public void Create(string name, Vector3 pos, Quaternion rot)
    {
        GameObject prefab = FindObject(name);
        if (prefab == null)
        {
            Debug.LogWarning("GridNode: no object " + name);
            return;
        }
        Create(ref prefab, pos, rot);
        _floorID = name;
    }

    /// <summary>
    /// Puts a copy of the object on the cell's floor as its decoration.
    /// </summary>
    public void AddDecor(ref GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }
        Vector3 pos = _floorObj != null ? _floorObj.transform.position : Vector3.zero;
        _decorObj = (GameObject)Object.Instantiate(prefab, pos, prefab.transform.rotation);
    }

    /// <summary>
    /// Puts a copy of the named object on the given floor object as the cell's decoration; it
    /// moves with that floor.
    /// </summary>
    public void AddDecor(string name, ref GameObject parent)
    {
        GameObject prefab = FindObject(name);
        if (prefab == null)
        {
            Debug.LogWarning("GridNode: no decoration " + name);
            return;
        }
        _decorObj = (GameObject)Object.Instantiate(prefab, parent.transform.position, parent.transform.rotation);
        _decorObj.transform.parent = parent.transform;
    }

    /// <summary>
    /// Puts a copy of the named item on the cell's floor, with a copy of the extra animation beside
    /// it when one is given. A turned item faces a random way; an item not visible is there but
    /// hidden.
    /// </summary>
    public void AddItem(string name, GameObject auxAnim, bool turned, bool visible)
    {
        GameObject prefab = FindObject(name);
        if (prefab == null)
        {
            Debug.LogWarning("GridNode: no item " + name);
            return;
        }
        ClearItem();
        Vector3 pos = _floorObj != null ? _floorObj.transform.position : Vector3.zero;
        Quaternion rot = turned ? Quaternion.Euler(0.0f, Random.Range(0, 4) * 90.0f, 0.0f) : Quaternion.identity;
        _itemObj = (GameObject)Object.Instantiate(prefab, pos, rot);
        SetVisibility(ref _itemObj, visible);
        if (auxAnim != null)
        {
            _auxAnim = (GameObject)Object.Instantiate(auxAnim, pos, rot);
            SetVisibility(ref _auxAnim, visible);
        }
    }

    /// <summary>
    /// Takes the item (and its extra animation) off the cell.
    /// </summary>
    public void ClearItem()
    {
        if (_itemObj != null)
        {
            Object.Destroy(_itemObj);
            _itemObj = null;
        }
        if (_auxAnim != null)
        {
            Object.Destroy(_auxAnim);
            _auxAnim = null;
        }
    }

    /// <summary>
    /// Adds a texture the floor can show; shown at once when apply is set. The first one added is
    /// texture 0, the one a shifting floor goes back to.
    /// </summary>
    public void AddTexture(ref Texture tex, bool apply)
    {
        if (_numTextures >= MAX_TEXTURES)
        {
            return;
        }
        _textures[_numTextures] = tex;
        _textureID[_numTextures] = tex != null ? tex.name : null;
        _numTextures++;
        if (apply)
        {
            ApplyTexture(_numTextures - 1);
        }
    }

    /// <summary>
    /// Shows texture index on the floor.
    /// </summary>
    public void ApplyTexture(int index)
    {
        if (index < 0 || index >= _numTextures)
        {
            return;
        }
        _currentTexture = index;
        if (_floorObj == null)
        {
            return;
        }
        Renderer ren = (Renderer)_floorObj.GetComponentInChildren(typeof(Renderer));
        if (ren != null)
        {
            ren.material.mainTexture = _textures[index];
        }
    }

    public void ClearTextures()
    {
        for (int i = 0; i < MAX_TEXTURES; i++)
        {
            _textures[i] = null;
            _textureID[i] = null;
        }
        _numTextures = 0;
        _currentTexture = 0;
        _resetTextureTime = 0.0f;
    }

    /// <summary>
    /// True when the object (one of this cell's) is shown: unless SetVisibility turned all its
    /// renderers off.
    /// </summary>
    public bool GetVisibility(ref GameObject obj)
    {
        if (obj == null)
        {
            return false;
        }
        Component[] renderers = obj.GetComponentsInChildren(typeof(Renderer));
        for (int i = 0; i < renderers.Length; i++)
        {
            if (((Renderer)renderers[i]).enabled)
            {
                return true;
            }
        }
        return renderers.Length == 0;
    }

    /// <summary>
    /// Shows or hides the object by turning all its renderers on or off.
    /// </summary>
    public void SetVisibility(ref GameObject obj, bool visible)
    {
        if (obj == null)
        {
            return;
        }
        Component[] renderers = obj.GetComponentsInChildren(typeof(Renderer));
        for (int i = 0; i < renderers.Length; i++)
        {
            ((Renderer)renderers[i]).enabled = visible;
        }
    }

    private static GameObject FindObject(string name)
    {
        GameObject found = GameObject.Find(name);
        if (found == null)
        {
            found = GameObject.Find(name + "(Clone)");
        }
        if (found == null)
        {
            found = (GameObject)Resources.Load(name, typeof(GameObject));
        }
        return found;
    }
}
