/// <summary>
/// Pairs a button name with its texture, marked serializable for Unity.
/// </summary>
[System.Serializable]
public class ButtonImage 
{
	public string _ButtonName;
	public UnityEngine.Texture2D _ButtonTexture;
}
