using UnityEngine;

/// <summary>
/// CanoeController's other half: setting up a run of the race.
/// </summary>
public partial class CanoeController
{
    /// <summary>
    /// Sets up a run of the race level loaded for mLevel, at its first start and after each
    /// Restart: the level's rapids are read, each rapid group is turned on with its collectables
    /// and rocks reporting to this object, the avatar sits in the canoe with the oar, and the canoe
    /// and the camera wait at the start of the first rapid's spline. The first time, the tutorial
    /// plays and the countdown follows it (OnTutorialDone); later runs go straight to the countdown,
    /// whose end starts the canoe (LoadRemainingResources).
    /// </summary>
    private void LoadInitialResources()
    {
        mtsKishTerrain = mUtKshCnLevelInfo.GetKishaRapids( mLevel );

        for ( int i = 0; i < mtsKishTerrain.tnGPMKishaRapids.Count; i++ )
        {
            mRapidGroupPath = "Race0" + mLevel.ToString() + "/" + mtsKishTerrain.tnGPMKishaRapids[ i ].ToString();
            mRapidGroup = GameObject.Find( mRapidGroupPath );
            // Restart leaves the group's children off; they come back on here, before their
            // components are looked for.
            mRapidGroup.SetActiveRecursively( true );
            foreach ( Component tObCollect in mRapidGroup.GetComponentsInChildren( typeof( ObCollect ) ) )
            {
                ( ( ObCollect )tObCollect )._MessageObject = gameObject;
            }
            foreach ( Component tRock in mRapidGroup.GetComponentsInChildren( typeof( RockCollect ) ) )
            {
                ( ( RockCollect )tRock )._MessageObject = gameObject;
            }
        }

        // OnExit takes the avatar out of the canoe and the oar out of its hands again.
        mAvatar = AvAvatar.pObject;
        mAvatar.transform.parent = _Canoe.transform;
        mAvatar.transform.localPosition = Vector3.zero;
        mAvatar.transform.localRotation = Quaternion.identity;
        mOar = GameObject.Find( "PfCanoeOar" );
        mOar.transform.parent = mAvatar.transform;
        mOar.transform.localPosition = Vector3.zero;
        mOar.transform.localRotation = Quaternion.identity;

        // At speed 0 the canoe is put on the spline as it is, and holds there until the countdown
        // ends; Update then moves on to the next rapid's spline each time one ends.
        mRapidGroupNum = 0;
        AttachToSpline( mRapidGroupNum++, 0.0f );

        mUiObj.active = false;
        m_eCountDownState = CountDownState.Idle;
        if ( mIsNotRestart && TutorialManager.StartTutorial( _TbTutMountainKisha, "tnKishaCanoeFirstTime", true, 12u, gameObject ) )
        {
            return;
        }
        PlayCountDownAnimation();
    }
}
