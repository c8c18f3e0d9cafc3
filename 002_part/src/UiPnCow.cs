/*
 * Configures the cow version of the animal lesson: four tiles, a fixed move distance of 208, and
 * default content from the CowContentLowAtoH table when no lesson came from the menu.
 */
using UnityEngine;

public class UiPnCow : UiPnAnimal
{
    private const int MOVE_DISTANCE = 208;
    private const float MOVE_DIR = 1.0f;
    private const float MOVE_TO_REVEAL_TIME = 0.5f;
    private const float MOVE_TO_HIDE_TIME = 1.0f;
    private const float MOVE_TO_HIDE_FAST_TIME = 0.3f;
    private const float MIN_HIDE_TIME = 7000.0f;
    private const float MAX_HIDE_TIME = 8000.0f;
    private const int TILE_CONTENT_OFFSET_Y = 101;
    /// <summary>
    /// Tiles 0 and 1 use offset 48 and tiles 2 and 3 use 41, one entry per tile.
    /// </summary>
    private int[] TILE_CONTENT_OFFSET_X = { 48, 48, 41, 41 };

    public override void Initialize()
    {
        base.Initialize();

        mAnimalTiles = new PnAnimalTile[4];
    }

    public override void Start()
    {
        // A lesson chosen in the menu has already filled CmLessonData, so these defaults are
        // skipped and do not overwrite it.
        if( ! CmLessonData.pSetByLessonMenu )
        {
            CmLessonData.pContentFile = "CowContent.xml";
            CmLessonData.pContentTableName = "CowContentLowAtoH";
            CmLessonData.pAssetBundleName = "ContentLetters.unity3d";
            CmLessonData.pMinQuestionsPerRound = 3;
            CmLessonData.pTargetMasteryPercentage = 10;
        }

        base.Start();
    }

    protected override void ReadContent()
    {
        base.ReadContent();

        // Builds the four tiles after base.ReadContent, using the constants above.
        InitTiles( 4, "AniPnCowTile", "AniPnCowIndicator", TILE_CONTENT_OFFSET_X, TILE_CONTENT_OFFSET_Y, MOVE_DIR, MOVE_TO_REVEAL_TIME, MOVE_TO_HIDE_TIME, MOVE_TO_HIDE_FAST_TIME, MIN_HIDE_TIME, MAX_HIDE_TIME );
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
