/*
 * Keeps a serializable table that maps bundle names to unique 16-bit indexes, stored with
 * BinaryFormatter. In the editor, AddOrFindEntry gives each new name the index after mLastIndex,
 * Save writes the table to a file and ExportToText writes a readable listing. Load reads the table
 * back from a file (editor only) or from a byte buffer, using WiiBundleDataBinder to map stored
 * type names onto the current types. Lookups go by exact name, by the last path segment, by index,
 * or by the longest entry name found inside a path.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

using UnityEngine;

[Serializable]
public class WiiBundleData
{
	/// <summary>
	/// Grows by one slot per added entry and keeps insertion order, which decides ties in
	/// FindIndexFromPath.
	/// </summary>
	private WiiBundleEntry[]	mEntryList;
	private UInt16				mLastIndex;
	
	public WiiBundleData()
	{	
		mEntryList = new WiiBundleEntry[0];
		// A fresh table hands out 101 first, so 0, the not-found result of FindIndexFromPath, lies
		// outside the indexes it assigns.
		mLastIndex = 100;
	}
	
	public UInt16 LastIndex
	{	get { return mLastIndex; }
		set { mLastIndex = value; }
	}
	
	public WiiBundleEntry[] EntryList
	{	get { return mEntryList; }
		set { mEntryList = value; }
	}
	
	/// <summary>
	/// Works only in the editor; outside it, or on any exception (logged), it returns null instead
	/// of throwing.
	/// </summary>
	public static WiiBundleData Load( string inFileName )
	{
		if( Application.isEditor == true )
		{
			FileStream	stream = null;
			try
			{
				stream = new FileStream( inFileName, FileMode.Open );
				BinaryFormatter 	formatter = new BinaryFormatter();
				// The binder matches stored types by type name alone, ignoring the assembly name
				// written into the stream.
				formatter.Binder = new WiiBundleDataBinder();
				WiiBundleData 		data = (WiiBundleData)formatter.Deserialize(stream);
				stream.Close();
				
				return data;
			}
			catch( Exception e )
			{
				Debug.Log("WiiBundleData.Load exception: " + e.ToString() );
				
				if( stream != null )
					stream.Close();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Unlike the file overload, this one runs outside the editor and catches nothing, so malformed
	/// data throws to the caller.
	/// </summary>
	public static WiiBundleData Load( System.Byte[] inBuffer )
	{
		MemoryStream		stream = new MemoryStream(inBuffer);
		BinaryFormatter 	formatter = new BinaryFormatter();
		formatter.Binder = new WiiBundleDataBinder();
		WiiBundleData 		data = (WiiBundleData)formatter.Deserialize(stream);
		stream.Close();
		
		return data;
	}
	
	/// <summary>
	/// Serializing into memory first means a serialization exception is thrown before the file is
	/// opened, and FileMode.Create, which truncates an existing file, is never reached in that
	/// case.
	/// </summary>
	public void Save( string inFileName )
	{
		if( Application.isEditor == true )
		{
			// Serialize data object into memory stream
			MemoryStream		mem = new MemoryStream();
			BinaryFormatter 	formatter = new BinaryFormatter();
			formatter.Serialize( mem, this );

			// Attempt to save memory into stream
			FileStream	stream = null;
			try
			{
				stream = new FileStream( inFileName, FileMode.Create );
				mem.WriteTo(stream);
				stream.Close();
			}
			catch( Exception e )
			{
				Debug.LogError("ERROR: WiiBundleData.Save exception: " + e.ToString() );
				
				if( stream != null )
					stream.Close();
			}
		}
	}
	
	public void ExportToText( string inFileName )
	{
		if( Application.isEditor == true )
		{
			FileStream		stream = null;
			try
			{
				stream = new FileStream( inFileName, FileMode.Create );
				StreamWriter 	writer = new StreamWriter(stream);
				writer.WriteLine("================ Wii Bundle Index Data ================");
				foreach( WiiBundleEntry entry in mEntryList )
				{	writer.WriteLine("Index: "+ entry.Index + " \t\tBundle: " + entry.Name);
				}
				writer.Close();
				stream.Close();
			}
			catch( Exception e )
			{
				Debug.LogError("ERROR: WiiBundleData.ExportToText exception: " + e.ToString() );
				
				if( stream != null )
				{	stream.Close();
				}
			}
		}
	}
	
	/// <summary>
	/// An existing name returns its entry unchanged. A new name with LastIndex 100 gets index 101,
	/// LastIndex becomes 101 and the array grows by one. If the next index is already taken, for
	/// example after LastIndex was set lower, it logs and returns null without adding anything. At
	/// 65535 the cast wraps the next index to 0. Outside the editor it returns null.
	/// </summary>
	public WiiBundleEntry AddOrFindEntry( string inBundleName )
	{
		if( Application.isEditor == true )
		{
			WiiBundleEntry	entry = FindEntry(inBundleName);
			if( entry == null )
			{
				// Increment the build index (needs to be unique)
				UInt16		newIndex = (UInt16)(mLastIndex+1);
				
				// Make sure the new index is not already taken
				entry = FindEntry(newIndex);
				if( entry != null )
				{
					Debug.LogError("ERROR: Last index is invalid!!");
					return null;
				}
				
				// Increment the last index
				mLastIndex++;
				
				// Create a new structure
				entry = new WiiBundleEntry( inBundleName, newIndex );
				
				// Attempt to add to the array
				if( entry != null )
				{
					int		oldLength = mEntryList.Length;
					// Array.Resize allocates a new array and copies the old entries, so each add
					// costs time proportional to the list length.
					Array.Resize( ref mEntryList, oldLength+1 );
					mEntryList[oldLength] = entry;
				}
				else
				{
					Debug.LogError("ERROR: Entry creation failed!!");
				}
			}
			
			return entry;
		}
		
		return null;
	}

	/// <summary>
	/// Exact, case-sensitive match; null slots are skipped and the first matching entry in list
	/// order is returned.
	/// </summary>
	public WiiBundleEntry FindEntry( string inBundleName )
	{
		for( int i=0; i<mEntryList.Length; ++i )
		{
			if( mEntryList[i] != null && mEntryList[i].Name == inBundleName )
			{
				return mEntryList[i];
			}
		}
		
		return null;
	}
	
	public WiiBundleEntry FindEntry( UInt16 inIndex )
	{
		for( int i=0; i<mEntryList.Length; ++i )
		{
			if( mEntryList[i] != null && mEntryList[i].Index == inIndex )
			{
				return mEntryList[i];
			}
		}
		
		return null;
	}
	
	public WiiBundleEntry FindEntryFromPath( string inBundlePath )
	{
		// Only the text after the last '/' is looked up: "a/b/c" searches for "c", and a path with
		// no '/' is used whole.
		string[]	splitString = inBundlePath.Split( '/' );
		if( splitString.Length > 0 )
		{
			return FindEntry( splitString[ splitString.Length - 1 ] );
		}
		
		return null;
	}
	
	public UInt16 FindIndexFromPath( string inBundlePath )
	{
		// Example: with entries "hat" and "hat_red", the path "x/hat_red.unity3d" contains both,
		// and the longer "hat_red" wins; if nothing matches, the result is 0.
		int		bestMatch = -1;
		for( int i=0; i<mEntryList.Length; ++i )
		{
			// Substring match: the entry with the longest name that appears anywhere in the
			// path wins; on equal length the first in list order wins.
			if( mEntryList[i] != null && inBundlePath.Contains( mEntryList[i].Name ) )
			{
				if( bestMatch < 0 || mEntryList[i].Name.Length > mEntryList[bestMatch].Name.Length )
					bestMatch = i;
			}
		}
		
		if( bestMatch >= 0 )
			return mEntryList[bestMatch].Index;
		
		return 0;
	}
}

[Serializable]
public class WiiBundleEntry
{
	private string	mName;
	private UInt16	mIndex;
	
	public WiiBundleEntry( string inName, UInt16 inIndex )
	{
		mName = inName;
		mIndex = inIndex;
	}
	
	public string Name
	{
		get { return mName; }
		set { mName = value; }
	}
	
	public UInt16 Index
	{
		get { return mIndex; }
		set { mIndex = value; }
	}
}

/// <summary>
/// Lets data saved from another assembly load, since only the three bundle type names are mapped.
/// </summary>
class WiiBundleDataBinder :SerializationBinder
{
	public WiiBundleDataBinder()
    { }

    public override Type BindToType(string inAssemblyName, string inTypeName)
    {
        if( inTypeName == "WiiBundleData" )
            return typeof(WiiBundleData);
		
		if( inTypeName == "WiiBundleEntry" )
            return typeof(WiiBundleEntry);
		
		if( inTypeName == "WiiBundleEntry[]" )
            return typeof(WiiBundleEntry[]);

	
        return null;
    }
}
