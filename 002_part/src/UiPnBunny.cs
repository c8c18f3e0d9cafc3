/*
 * Configures the bunny version of the animal lesson: four tiles, a fixed move distance of 191, and
 * default letter content for when no lesson came from the menu.
 */
using UnityEngine;

public class UiPnBunny : UiPnAnimal
{
    private const int MOVE_DISTANCE = 191;
    private const float MOVE_DIR = 1.0f;
    private const float MOVE_TO_REVEAL_TIME = 0.5f;
    private const float MOVE_TO_HIDE_TIME = 1.0f;
    private const float MOVE_TO_HIDE_FAST_TIME = 0.3f;
    private const float MIN_HIDE_TIME = 7000.0f;
    private const float MAX_HIDE_TIME = 8000.0f;
    private const int TILE_CONTENT_OFFSET_Y = 103;
    /// <summary>
    /// One x offset per tile, with four entries for the four tiles.
    /// </summary>
    private int[] TILE_CONTENT_OFFSET_X = { 10, 10, 8, 8 };

    public override void Initialize()
    {
        base.Initialize();

        mAnimalTiles = new PnAnimalTile[4];
    }

    public override void Start()
    {
        // The defaults apply only when the lesson menu has not filled CmLessonData, so a menu
        // choice is kept.
        if( ! CmLessonData.pSetByLessonMenu )
        {
            CmLessonData.pContentFile = "BunnyContent.xml";
            CmLessonData.pContentTableName = "BunnyContentAtoH";
            CmLessonData.pAssetBundleName = "ContentLetters.unity3d";
            CmLessonData.pMinQuestionsPerRound = 3;
            CmLessonData.pTargetMasteryPercentage = 10;
        }

        base.Start();
    }

    protected override void ReadContent()
    {
        base.ReadContent();

        // Builds the four tiles after base.ReadContent, using the constants above for placement
        // and timing.
        InitTiles( 4, "AniPnBunnyTile", "AniPnBunnyIndicator", TILE_CONTENT_OFFSET_X, TILE_CONTENT_OFFSET_Y, MOVE_DIR, MOVE_TO_REVEAL_TIME, MOVE_TO_HIDE_TIME, MOVE_TO_HIDE_FAST_TIME, MIN_HIDE_TIME, MAX_HIDE_TIME );
    }

    public override float GetMoveDistance()
    {
        return MOVE_DISTANCE;
    }

    public override float GetMoveToHideFastTime()
    {
        return MOVE_TO_HIDE_FAST_TIME;
    }
}
