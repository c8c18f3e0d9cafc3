/***
Class for persistent data.
***/

using DictionaryType = System.Collections.Specialized.ListDictionary;

/// <summary>
/// Keeps a comma-separated list of the keys registered through AddKey. Storage goes to an in-memory
/// dictionary inside the Unity editor and to PlayerPrefs in a built player. The Persist* classes
/// below register their key here and read and write through the same editor/player split.
/// </summary>
public class WiiPersistentTypes
{
	//For the sake of legacy, the keystore is a comma separated list
	static PersistString mKeyStore = new PersistString("<<<KeyStore>>>", "");
	/// <summary>
	/// Created on demand only inside the editor, so in a player pEditorValues stays null and every
	/// caller checks Application.isEditor before touching it.
	/// </summary>
	static DictionaryType mEditorValues = null;
	internal static DictionaryType pEditorValues
	{
		get
		{
			if(UnityEngine.Application.isEditor && mEditorValues == null)
				mEditorValues = new DictionaryType();
			return mEditorValues;
		}
	}
	
	public static bool AddKey(string inKey)
	{
		// The key list's own key is never added to itself. This lets mKeyStore's constructor
		// return here before mKeyStore, still unassigned during static initialisation, is read.
		if(inKey != "<<<KeyStore>>>")
		{
			// The implicit string conversion reads pValue, so this is the stored list, for example
			// "a,b".
			string theKeys = mKeyStore; //It's a fake temporary type! ... but both are strings!
			if(theKeys.Length == 0)
			{
				mKeyStore.pValue = inKey;
				return true;
			}
			else if(!HasKey(inKey))
			{
				// Adding "c" to "a,b" gives "a,b,c". A false result tells the Persist*
				// constructors the key already exists, so they skip writing their default and the
				// stored value is kept.
				mKeyStore.pValue = theKeys + "," + inKey;
				return true;
			}
			else
				UnityEngine.Debug.Log(">>>>>>>>>>*<<<<<<<<<<*>>>>>>>>>> Key Already Exists: " + inKey);
		}
		return false;
	}
	
	public static bool HasKey(string inKey)
	{
		// Matches whole entries only, so "ab" is not found in "a,b". An empty list splits to a
		// single empty entry.
		string[] theStringSplits = mKeyStore.pValue.Split(',');
		foreach(string theKeyStoreEntry in theStringSplits)
		{
			if(theKeyStoreEntry == inKey)
				return true;
		}
		return false;
	}
	
	public static void ClearAll()
	{
		// In a player each listed key is deleted from PlayerPrefs, but the list itself is left in
		// place, so the keys stay registered and later reads fall back to the defaults.
		if (!UnityEngine.Application.isEditor)
		{
			string[] theStringSplits = mKeyStore.pValue.Split(',');
			foreach(string theKeyStoreEntry in theStringSplits)
				UnityEngine.PlayerPrefs.DeleteKey(theKeyStoreEntry);
		}
		else
		{
			// In the editor the whole dictionary, key list included, is emptied.
			pEditorValues.Clear();
		}
	}
}


//We implemented this fake polymorphism because there's just no way to tell
//the difference between a float and a bool being serialized.

//The persistVariables allow us to save this information to disk between
//game plays ([PlayerPrefs][1] under Unity 1.0), setting a key of some kind to
//their unique key.  

//[1]: http://unity3d.com/support/documentation/ScriptReference/PlayerPrefs.html

[System.Serializable]
public class PersistBool
{
	private string mKey = "";
	
	public PersistBool(string inKey)
	{
		mKey = inKey;
		// The default false is written only when the key is new; a key already in the list keeps
		// whatever was saved before.
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = false;
			else
				UnityEngine.PlayerPrefs.SetInt(mKey, 0);
		}
	}

	public PersistBool(string inKey, bool inValue)
	{
		mKey = inKey;
		// inValue is only an initial value and is ignored when the key is already registered.
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = inValue;
			else
				UnityEngine.PlayerPrefs.SetInt(mKey, inValue ? 1 : 0);
		}
	}
	
	public string pKey
	{
		get { return mKey; }
	}
	
	
	public bool pValue
	{
		get
		{
			bool theRetVal = false;
			// In the editor a missing key reads as false; in a player the bool is kept as an int
			// and any nonzero value reads as true.
			if (UnityEngine.Application.isEditor)
				theRetVal = WiiPersistentTypes.pEditorValues.Contains(mKey) && (bool)WiiPersistentTypes.pEditorValues[mKey];
			else
				theRetVal = (UnityEngine.PlayerPrefs.GetInt(mKey, 0) != 0);
			return theRetVal;
		}
		set
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = value;
			else
				UnityEngine.PlayerPrefs.SetInt(mKey, value ? 1 : 0);
		}
	}
	
	public static implicit operator bool(PersistBool inPersistBool)
	{
		return inPersistBool.pValue;
	}
}

/// <summary>
/// Same pattern as PersistBool, storing the value directly as a PlayerPrefs int.
/// </summary>
[System.Serializable]
public class PersistInt
{
	private string mKey = "";
	
	public PersistInt(string inKey)
	{
		mKey = inKey;
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = 0;
			else
				UnityEngine.PlayerPrefs.SetInt(mKey, 0);
		}
	}

	public PersistInt(string inKey, int inValue)
	{
		mKey = inKey;
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = inValue;
			else
				UnityEngine.PlayerPrefs.SetInt(mKey, inValue);
		}
	}
	
	public string pKey
	{
		get { return mKey; }
	}
	
	public int pValue
	{
		get
		{
			int theRetVal = 0;
			// A key missing from the editor dictionary reads as 0, matching the PlayerPrefs
			// default.
			if (UnityEngine.Application.isEditor)
				theRetVal = WiiPersistentTypes.pEditorValues.Contains(mKey) ? (int)WiiPersistentTypes.pEditorValues[mKey] : 0;
			else
				theRetVal = UnityEngine.PlayerPrefs.GetInt(mKey, 0);
			return theRetVal;
		}
		set
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = value;
			else
				UnityEngine.PlayerPrefs.SetInt(mKey, value);
		}
	}
	
	public static implicit operator int(PersistInt inPersistInt)
	{
		return inPersistInt.pValue;
	}
}

/// <summary>
/// Same pattern, with PlayerPrefs floats and 0f as the default.
/// </summary>
[System.Serializable]
public class PersistFloat
{
	private string mKey = "";
	
	public PersistFloat(string inKey)
	{
		mKey = inKey;
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = 0f;
			else
				UnityEngine.PlayerPrefs.SetFloat(mKey, 0f);
		}
	}

	public PersistFloat(string inKey, float inValue)
	{
		mKey = inKey;
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = inValue;
			else
				UnityEngine.PlayerPrefs.SetFloat(mKey, inValue);
		}
	}
	
	public string pKey
	{
		get { return mKey; }
	}
	
	public float pValue
	{
		get
		{
			float theRetVal = 0f;
			if (UnityEngine.Application.isEditor)
				theRetVal = WiiPersistentTypes.pEditorValues.Contains(mKey) ? (float)WiiPersistentTypes.pEditorValues[mKey] : 0f;
			else
				theRetVal = UnityEngine.PlayerPrefs.GetFloat(mKey, 0f);
			return theRetVal;
		}
		set
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = value;
			else
				UnityEngine.PlayerPrefs.SetFloat(mKey, value);
		}
	}
	
	public static implicit operator float(PersistFloat inPersistFloat)
	{
		return inPersistFloat.pValue;
	}
}

/// <summary>
/// Same pattern with strings; an unset key reads as the empty string. WiiPersistentTypes uses one
/// of these for its key list.
/// </summary>
[System.Serializable]
public class PersistString
{
	private string mKey = "";
	
	public PersistString(string inKey)
	{
		mKey = inKey;
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = "";
			else
				UnityEngine.PlayerPrefs.SetString(mKey, "");
		}
	}

	public PersistString(string inKey, string inValue)
	{
		mKey = inKey;
		if( WiiPersistentTypes.AddKey(mKey) )
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = inValue;
			else
				UnityEngine.PlayerPrefs.SetString(mKey, inValue);
		}
	}
	
	public string pKey
	{
		get { return mKey; }
	}
	
	public string pValue
	{
		get
		{
			string theRetVal = "";
			if (UnityEngine.Application.isEditor)
				theRetVal = WiiPersistentTypes.pEditorValues.Contains(mKey) ? (string)WiiPersistentTypes.pEditorValues[mKey] : "";
			else
				theRetVal = UnityEngine.PlayerPrefs.GetString(mKey, "");
			return theRetVal;
		}
		set
		{
			if (UnityEngine.Application.isEditor)
				WiiPersistentTypes.pEditorValues[mKey] = value;
			else
				UnityEngine.PlayerPrefs.SetString(mKey, value);
		}
	}
	
	/// <summary>
	/// Lets a PersistString be used directly in string concatenation and formatting, yielding the
	/// stored value.
	/// </summary>
	public override string ToString()
	{
		return pValue;
	}
	
	public static implicit operator string(PersistString inPersistString)
	{
		return inPersistString.pValue;
	}
}
