/*
 * Turns the type names recorded in serialized save data into the game's save data types, so
 * deserialization can rebuild saves written from any assembly.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Maps serialized type names of the save data to the game's save data types.
/// </summary>
internal class NewGameSaveDataBinder : SerializationBinder
{
    public override Type BindToType( string inAssemblyName, string inTypeName)
	{	
		Debug.Log( "Mapping class: " + inTypeName + ", in assembly: " + inAssemblyName);
		
		// Only the bare type name is matched; inAssemblyName is logged but ignored, so the
		// assembly recorded in the stream never changes the result.
		switch (inTypeName)
		{
			case "NewGameSaveData": { return typeof(NewGameSaveData); }
			case "AvatarData": { return typeof(AvatarData); }
			case "ProductData": { return typeof(ProductData); }
			case "SceneData": { return typeof(SceneData); }
			// Arrays need their own entry, since "SceneData[]" is a different string from
			// "SceneData".
			case "SceneData[]": { return typeof(SceneData[]); }
			case "PetData": { return typeof(PetData); }
			case "HouseData": { return typeof(HouseData); }
			case "InventoryData": { return typeof(InventoryData); }
			case "MasteryData": { return typeof(MasteryData); }
			case "PresentData": { return typeof(PresentData); }
			case "RevealData": { return typeof(RevealData); }
		}
		// Any other name, including a namespace-qualified one, maps to null.
		return null;
	}
}
