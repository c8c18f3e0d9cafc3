/// <summary>
/// class PetDataPet
/// contains the web service data structure of one pet: its model and skin, the name the player
/// gave it and the hat it wears (resource paths, "" when none)
/// </summary>
[System.Serializable]
public class PetDataPet
{
	public PetDataPet()
	{
	}

	[System.Xml.Serialization.XmlElement("Type", IsNullable=true)]
	public string Type
	{
		get { return typeField; }
		set { typeField = value; }
	}

	[System.Xml.Serialization.XmlElement("Name", IsNullable=true)]
	public string Name
	{
		get { return nameField; }
		set { nameField = value; }
	}

	[System.Xml.Serialization.XmlElement("Geometry", IsNullable=true)]
	public string Geometry
	{
		get { return geometryField; }
		set { geometryField = value; }
	}

	[System.Xml.Serialization.XmlElement("Texture", IsNullable=true)]
	public string Texture
	{
		get { return textureField; }
		set { textureField = value; }
	}

	[System.Xml.Serialization.XmlElement("AccessoryGeometry", IsNullable=true)]
	public string AccessoryGeometry
	{
		get { return accessoryGeometryField; }
		set { accessoryGeometryField = value; }
	}

	[System.Xml.Serialization.XmlElement("AccessoryTexture", IsNullable=true)]
	public string AccessoryTexture
	{
		get { return accessoryTextureField; }
		set { accessoryTextureField = value; }
	}

	private string typeField = "";
	private string nameField = "";
	private string geometryField = "";
	private string textureField = "";
	private string accessoryGeometryField = "";
	private string accessoryTextureField = "";
}
