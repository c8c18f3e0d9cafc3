using UnityEngine;

public class LiLibrary : MonoBehaviour
{
	//the background music for the library
	public SnSound _BackgroundMusic;
	public TextAsset _TutorialTextAsset;

	void Start ()
	{
		//start the background music
		if (null != _BackgroundMusic)
		{
			_BackgroundMusic.Play();
		}

		if (null != _TutorialTextAsset)
		{
			// Starts the first-visit library tutorial only when an asset is set.
			TutorialManager.StartTutorial(	_TutorialTextAsset,
												"tnLibraryHouseFirstTime",
												true,
												3u,
												null);			
		}
	}
}//end class
