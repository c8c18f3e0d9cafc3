/// <summary>
/// Noted for storing node data such as id, description, texture and audio
/// </summary>
using UnityEngine;

public struct TextureNode
{
	//Serializable Data
	public string id;
	public string description;
	public Texture texture;
	public string audio;
}
