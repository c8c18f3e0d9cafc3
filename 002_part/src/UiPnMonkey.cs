/*
 * Configures the monkey version of the animal lesson: five tiles, a move direction of -1, a random
 * move distance, and default content from the MonkeyContent1to5 table in the numbers bundle.
 */
using UnityEngine;

public class UiPnMonkey : UiPnAnimal
{
    private const int MIN_MOVE_DISTANCE = 230;
    private const int MAX_MOVE_DISTANCE = 390;
    private const float MOVE_DIR = -1.0f;
    private const float MOVE_TO_REVEAL_TIME = 0.5f;
    private const float MOVE_TO_HIDE_TIME = 1.0f;
    private const float MOVE_TO_HIDE_FAST_TIME = 0.3f;
    private const float MIN_HIDE_TIME = 4900.0f;
    private const float MAX_HIDE_TIME = 5000.0f;
    private const int TILE_CONTENT_OFFSET_Y = 478;
    /// <summary>
    /// Five equal offsets, one per tile.
    /// </summary>
    private int[] TILE_CONTENT_OFFSET_X = { 34, 34, 34, 34, 34 };

    public override void Initialize()
    {
        base.Initialize();

        mAnimalTiles = new PnAnimalTile[5];
    }

    public override void Start()
    {
        // Defaults are used only when the lesson menu has not filled CmLessonData.
        if( ! CmLessonData.pSetByLessonMenu )
        {
            CmLessonData.pContentFile = "MonkeyContent.xml";
            CmLessonData.pContentTableName = "MonkeyContent1to5";
            CmLessonData.pAssetBundleName = "ContentNumbers.unity3d";
            CmLessonData.pMinQuestionsPerRound = 3;
            CmLessonData.pTargetMasteryPercentage = 10;
        }

        base.Start();
    }

    protected override void ReadContent()
    {
        base.ReadContent();

        // Passes 5 as the tile count to match the five offsets and the five-slot tile array from
        // Initialize.
        InitTiles( 5, "AniPnMonkeyTile", "AniPnMonkeyIndicator", TILE_CONTENT_OFFSET_X, TILE_CONTENT_OFFSET_Y, MOVE_DIR, MOVE_TO_REVEAL_TIME, MOVE_TO_HIDE_TIME, MOVE_TO_HIDE_FAST_TIME, MIN_HIDE_TIME, MAX_HIDE_TIME );
    }

    /// <summary>
    /// Draws a new distance from mRand with bounds 230 and 390 on each call, so successive reveals
    /// can travel different amounts.
    /// </summary>
    public override float GetMoveDistance()
    {
        return mRand.Next(MIN_MOVE_DISTANCE, MAX_MOVE_DISTANCE);
    }

    public override float GetMoveToHideFastTime()
    {
        return MOVE_TO_HIDE_FAST_TIME;
    }
}
