/*
 * At startup, assigns each configured texture as the main texture of the renderer material at its
 * listed index.
 */
using UnityEngine;

[System.Serializable]
public class ChangeTextureAtRuntimeData
{
	public int _MaterialIndex;
	public Texture _Texture;
}

public class GrChangeTextureAtRuntime : MonoBehaviour
{
	public ChangeTextureAtRuntimeData[] _Data;
	
	void Start()
	{
		for( int i = 0; i < _Data.Length; i++)
		{
			renderer.materials[_Data[i]._MaterialIndex].mainTexture = _Data[i]._Texture;
		}	
	}
}
