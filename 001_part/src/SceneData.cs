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
