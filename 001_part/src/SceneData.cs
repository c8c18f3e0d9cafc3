using UnityEngine;
using System;

/// <summary>
/// Save record pairing a build spot name with an item name.
/// </summary>
[System.Serializable()]
public class SceneDataBuildSpot
{
	private string nameField;

	private string itemField;
	
	public string Name {
		get {
			return this.nameField;
		}
		set {
			this.nameField = value;
		}
	}
	
	public string Item {
		get {
			return this.itemField;
		}
		set {
			this.itemField = value;
		}
	}
}

/// <summary>
/// Save record of a module name and its star count.
/// </summary>
[System.Serializable()]
public class SceneDataModule
{
	private string nameField;

	private int starsField;
	
	public string Name {
		get {
			return this.nameField;
		}
		set {
			this.nameField = value;
		}
	}
	
	public int Stars {
		get {
			return this.starsField;
		}
		set {
			this.starsField = value;
		}
	}
}

/// <summary>
/// Save record of one scene: the gold stars of its modules and what stands on its build spots,
/// with static access to the scene the player is in (Init names it).
/// </summary>
[System.Serializable()]
public class SceneData
{
	private string nameField;

	private SceneDataModule[] moduleField;

	private SceneDataBuildSpot[] buildSpotField;

	public string Name {
		get {
			return this.nameField;
		}
		set {
			this.nameField = value;
		}
	}

	public SceneDataModule[] Module {
		get {
			return this.moduleField;
		}
		set {
			this.moduleField = value;
		}
	}

	public SceneDataBuildSpot[] BuildSpot {
		get {
			return this.buildSpotField;
		}
		set {
			this.buildSpotField = value;
		}
	}

	// static interface
	private static SceneData[] mScenes = null;
	private static SceneData mInstance = null;

	/// <summary>
	/// True once Init has found the data of the scene.
	/// </summary>
	public static bool pIsReady
	{
		get { return (mInstance != null); }
	}

	/// <summary>
	/// Makes the scene of that name the current one; a scene seen for the first time takes a free
	/// record of the save data, or a new one.
	/// </summary>
	public static void Init(string inSceneName)
	{
		mInstance = null;
		WsWebService.GetSceneData(ServiceEventHandler, inSceneName);
	}

	// handles the web service response: finds the scene's record by name
	private static void ServiceEventHandler(WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData)
	{
		if (inType != WsServiceType.GET_SCENE)
		{
			return;
		}

		mScenes = inObject as SceneData[];
		if (mScenes == null)
		{
			mScenes = new SceneData[0];
		}

		string sceneName = (string)inUserData;
		SceneData free = null;
		foreach (SceneData scene in mScenes)
		{
			if (scene.Name == sceneName)
			{
				mInstance = scene;
				return;
			}
			if (free == null && scene.Name == null)
			{
				free = scene;
			}
		}

		if (free == null)
		{
			free = new SceneData();
			SceneData[] scenes = new SceneData[mScenes.Length + 1];
			mScenes.CopyTo(scenes, 0);
			scenes[mScenes.Length] = free;
			mScenes = scenes;
		}
		free.Name = sceneName;
		mInstance = free;
	}

	// save the scene records to web service
	public static void Save()
	{
		if (pIsReady)
		{
			WsWebService.SetSceneData(mScenes, null, null);
		}
	}

	private static SceneDataModule FindModule(string inModuleName)
	{
		if (pIsReady && mInstance.Module != null)
		{
			foreach (SceneDataModule module in mInstance.Module)
			{
				if (module.Name == inModuleName)
				{
					return module;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The gold stars the player has won in the module, 0 if none.
	/// </summary>
	public static int GetGoldStars(string inModuleName)
	{
		SceneDataModule module = FindModule(inModuleName);
		return (module != null) ? module.Stars : 0;
	}

	/// <summary>
	/// Gives the module one more gold star, saves, and returns the new count.
	/// </summary>
	public static int AddGoldStar(string inModuleName)
	{
		if (!pIsReady)
		{
			Debug.LogError("ERROR: SceneData not ready, no star for " + inModuleName);
			return 0;
		}

		SceneDataModule module = FindModule(inModuleName);
		if (module == null)
		{
			module = new SceneDataModule();
			module.Name = inModuleName;
			mInstance.Module = Add(mInstance.Module, module);
		}
		module.Stars += 1;
		Save();
		return module.Stars;
	}

	private static SceneDataBuildSpot FindBuildSpot(string inSpotName)
	{
		if (pIsReady && mInstance.BuildSpot != null)
		{
			foreach (SceneDataBuildSpot spot in mInstance.BuildSpot)
			{
				if (spot.Name == inSpotName)
				{
					return spot;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The name of what stands on the build spot, null when nothing does.
	/// </summary>
	public static string GetBuildObject(string inSpotName)
	{
		SceneDataBuildSpot spot = FindBuildSpot(inSpotName);
		return (spot != null) ? spot.Item : null;
	}

	/// <summary>
	/// Puts the item on the build spot, in place of what stood there; Save stores it.
	/// </summary>
	public static void AddBuildSpot(string inSpotName, string inItemName)
	{
		if (!pIsReady)
		{
			return;
		}

		SceneDataBuildSpot spot = FindBuildSpot(inSpotName);
		if (spot == null)
		{
			spot = new SceneDataBuildSpot();
			spot.Name = inSpotName;
			mInstance.BuildSpot = Add(mInstance.BuildSpot, spot);
		}
		spot.Item = inItemName;
	}

	/// <summary>
	/// Clears the build spot; Save stores it.
	/// </summary>
	public static void RemoveBuildSpot(string inSpotName)
	{
		SceneDataBuildSpot spot = FindBuildSpot(inSpotName);
		if (spot != null)
		{
			System.Collections.Generic.List<SceneDataBuildSpot> spots = new System.Collections.Generic.List<SceneDataBuildSpot>(mInstance.BuildSpot);
			spots.Remove(spot);
			mInstance.BuildSpot = spots.ToArray();
		}
	}

	private static T[] Add<T>(T[] inArray, T inItem)
	{
		T[] array = new T[(inArray != null) ? inArray.Length + 1 : 1];
		if (inArray != null)
		{
			inArray.CopyTo(array, 0);
		}
		array[array.Length - 1] = inItem;
		return array;
	}
}
