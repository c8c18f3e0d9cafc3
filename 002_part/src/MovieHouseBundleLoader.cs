using UnityEngine;

/// <summary>
/// Loader for movie house bundle runtime resource.
/// </summary>
public class MovieHouseBundleLoader 
	: CoBundleLoader
{
	/// <summary>
	/// Reference to the UI Main.
	/// </summary>
	public UiMovieMain _MainUI = null;

	#region OnResLoadingEvent Listeners

	/// <summary>
	/// Called on resource loading.
	/// </summary>
	public void OnResIconLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		// Only COMPLETE acts; STARTED and ERROR are ignored, so a failed icon is never set.
		switch (inEvent)
		{
			case RsResourceLoadEvent.STARTED:
				break;

			case RsResourceLoadEvent.COMPLETE:
				// Expects a Texture2D; the URL goes along so the UI can tell which icon it is.
				Texture2D image = (Texture2D)inObject;
				_MainUI.SetIconTexture(image, inURL);
				break;

			case RsResourceLoadEvent.ERROR:
				break;
		}
	}
	#endregion

	public void LoadIcon (string iname)
	{
		// Icons load from under "RS_MOVIES/"; the handler method is named by string and must keep
		// the name OnResIconLoadingEvent.
		RsResourceManager.Load("RS_MOVIES/" + iname, new  RsResourceEventHandler(this, "OnResIconLoadingEvent"));
	}

	/// <summary>
	/// Called when the main table is loaded.
	/// </summary>
	public override void OnMainTableLoaded ()
	{
		Debug.Log ("Movie house main table loaded.");

		_MainUI.OnMovieTableLoaded();
	}
}
