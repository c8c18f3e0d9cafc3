/*
 * Reads one level's settings for a catching game from a table file and then deals out random
 * colours, splines and body types for that level. The constructor picks the fish or hoverfly
 * column names by game type and then asks RsResourceManager for the file, passing
 * EventHandlerXmlParser as the callback. That callback fills the fields from row level-1 of
 * "tnLevels" and from the two sub-tables that row names. It also gathers spline names from the
 * scene, and only then sets pIsLoaded. GetRandomTextures, GetRandomSplines and GetRandomType draw
 * from the lists the callback filled, so they are meant to run after loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UtCaLevelInfo
{ 
    /// <summary>
    /// Name of the main table; each of its rows holds one level, and the column names below are
    /// read from it.
    /// </summary>
    private const string mTableLevels = "tnLevels";
    private const string mColumnSpeed = "tfSpeed";
    private const string mColumnGroupID = "tfGroupID";
    private const string mColumnCorrectColors = "tfCorrectColors";
    private const string mColumnInCorrectColors = "tfIncorrectColors";
    private const string mColumnMaxHoverflies = "tfMaxHoverflies";
    private const string mColumnNumCorrect = "tfNumCorrect";
    private const string mColumnBodyTable = "tfBodyTable";
    private const string mColumnTextureTable = "tfTextureTable";
    private const string mColumnBundleName = "tfBundleName";
    private const string mColumnJumpSpeed = "tfJumpSpeed";
    private const string mColumnJumpHeight = "tfJumpHeight";
    private const string mColumnHangTime = "tfHangTime";
    private const string mColumnInterval = "tfInterval";

    /// <summary>
    /// Chooses the sub-table column names in the constructor and decides whether the four fish-only
    /// jump fields are read.
    /// </summary>
    private CatchGameType mType;
    private int mLevel;
    private string mGroupName;
    private float mHoverflySpeed;       // fly speed
    private int mNumCorrectHoverflies;
    private int mMaxHoverflies;
    /// <summary>
    /// Count of texture rows. GetRandomTextures uses it as the starting upper bound for its picks.
    /// </summary>
    private int mTotalTextures;
    private int mNumCorrectColors;      
    private int mNumInCorrectColors;    
    // only for fish catching: jumpspeed - jumpheight - hangtime - interval
    private int mJumpSpeed;
    private float mJumpHeight;
    private int mHangTime;
    private float mInterval;
   
    private ArrayList mCorrectColors;   // string (num colors)
    private ArrayList mIncorrectColors; // string (num colors)
    private ArrayList mSplines;         // string  from spline
    private string mBundleName;

    private string mXmlFileName;
    private string mCorrectAudio;
    private bool mIsLoaded; 

    // specifc table columns for the catching games, depending in type
    private string mColumnHoverflyColor;
    private string mColumnHoverflyTex;
    private string mColumnHoverflyObject;

    private ArrayList mHoverflyType;        // string 
    private ArrayList mHoverflyAudio;       // string 
    private ArrayList mHoverflyTexture;     // string 

    /// <summary>
    /// Levels are 1-based, because every read uses row mLevel - 1; level 3 reads row 2.
    /// </summary>
    public UtCaLevelInfo(CatchGameType type, int level, string xmlFileName)
    {
        mType = type;
        mLevel = level;
        mXmlFileName = xmlFileName;

        mHoverflyTexture = new ArrayList();
        mCorrectColors = new ArrayList();
        mIncorrectColors = new ArrayList();
        mSplines = new ArrayList();
        mHoverflyType = new ArrayList();
        mHoverflyAudio = new ArrayList();

        // set specific columns for catching species

        if (mType == CatchGameType.FISHING)
        {
            mColumnHoverflyColor = "tfFishColor";       
            mColumnHoverflyTex = "tfFishTex";
            mColumnHoverflyObject = "tfFishObject";
        }
        else
        {
            mColumnHoverflyColor = "tfHoverflyColor";
            mColumnHoverflyTex = "tfHoverflyTex";
            mColumnHoverflyObject = "tfHoverflyObject";
        } 

        // Runs last, so the type-specific column names are already set when the callback reads
        // them.
        LoadXml();
    }

    public int pLevel
    {
        get { return mLevel; }
        // Setting the level does not reload anything, so the loaded values still belong to the
        // level given at construction.
        set { mLevel = value; }
    }
    public string pGroupName
    {
        get { return mGroupName; }
    }
    public float pHoverflySpeed
    {
        get { return mHoverflySpeed; }
    }
    public int pMaxHoverflies
    {
        get { return mMaxHoverflies; }
    }
    public int pNumCorrectHoverflies
    {
        get { return mNumCorrectHoverflies; }
    }
    public int pNumInCorrectColors
    {
        get { return mNumInCorrectColors; }
    }
    public string pBundleName
    {
        get { return mBundleName; }
    }
    public int pJumpSpeed
    {
        get { return mJumpSpeed; }
    }
    public float pJumpHeight
    {
        get { return mJumpHeight; }
    }
    public int pHangTime
    {
        get { return mHangTime; }
    }
    public float pInterval
    {
        get { return mInterval; }
    }

    public string pCorrectAudio
    {
        get { return mCorrectAudio; }
    }

    /// <summary>
    /// Returns whichever list the most recent GetRandomTextures call built; each call replaces it
    /// with a new list.
    /// </summary>
    public ArrayList pCorrectColors
    {
        get { return mCorrectColors; }
    }
    public ArrayList pIncorrectColors
    {
        get { return mIncorrectColors; }
    }
    /// <summary>
    /// False from the start of LoadXml until the completion callback has filled every field and the
    /// spline list.
    /// </summary>
    public bool pIsLoaded
    {
        get { return mIsLoaded; }
    }

    private void LoadXml()
    {
        mIsLoaded = false;

        RsResourceManager.Load(mXmlFileName, new RsResourceEventHandler(this.EventHandlerXmlParser));
    }

    private void EventHandlerXmlParser(string url, RsResourceLoadEvent inEvent, float inProgress, System.Object inObject)
    {
        Debug.Log("############################################In Event Handler ############################################");
        // Any event other than COMPLETE returns at once, so progress events change nothing and
        // mIsLoaded stays false.
        if( inEvent != RsResourceLoadEvent.COMPLETE )
        {
            return;
        }
        
        Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
        // Parses the loaded bytes into tables keyed by table name; the lookups below use this
        // dictionary.
        UtDataIO.TableCollectionResAssign((byte[])inObject, tables);

        // The Dictionary indexer throws KeyNotFoundException when no table has this name.
        UtTable table = tables[mTableLevels];

        int fieldIndex = table.GetFieldIndex(mColumnGroupID);
        mGroupName = table.GetValue<string>(fieldIndex, mLevel - 1);

        fieldIndex = table.GetFieldIndex(mColumnSpeed);
        mHoverflySpeed = table.GetValue<float>(fieldIndex, mLevel - 1);

        fieldIndex = table.GetFieldIndex(mColumnCorrectColors);
        mNumCorrectColors = table.GetValue<int>(fieldIndex, mLevel - 1);
        
        fieldIndex = table.GetFieldIndex(mColumnInCorrectColors);
        mNumInCorrectColors = table.GetValue<int>(fieldIndex, mLevel - 1);
        
        fieldIndex = table.GetFieldIndex(mColumnMaxHoverflies);
        mMaxHoverflies = table.GetValue<int>(fieldIndex, mLevel - 1);

        fieldIndex = table.GetFieldIndex(mColumnNumCorrect);
        mNumCorrectHoverflies = table.GetValue<int>(fieldIndex, mLevel - 1);

        fieldIndex = table.GetFieldIndex(mColumnBundleName);
        mBundleName = table.GetValue<string>(fieldIndex, mLevel - 1);

        // fish catching extra's
        if (mType == CatchGameType.FISHING)
        {
            // For other game types these four fields are never read and keep their default of
            // zero.
            fieldIndex = table.GetFieldIndex(mColumnJumpSpeed);
            mJumpSpeed = table.GetValue<int>(fieldIndex, mLevel - 1);

            fieldIndex = table.GetFieldIndex(mColumnJumpHeight);
            mJumpHeight = table.GetValue<float>(fieldIndex, mLevel - 1);

            fieldIndex = table.GetFieldIndex(mColumnHangTime);
            mHangTime = table.GetValue<int>(fieldIndex, mLevel - 1);

            fieldIndex = table.GetFieldIndex(mColumnInterval);
            mInterval = table.GetValue<float>(fieldIndex, mLevel - 1);
        }

        //////////////// COLOR TABLE //////////////////

        // load specific color table
        // and load list with audio files and textures per color

        fieldIndex = table.GetFieldIndex(mColumnTextureTable);
        // The level row names the colour sub-table to use, so levels can share a sub-table or use
        // different ones.
        string tableName = table.GetValue<string>(fieldIndex, mLevel - 1);

        UtTable subTableColors = tables[tableName];

        // Audio comes from the colour column and textures from the texture column. Rows pair up by
        // index, and GetRandomTextures relies on that pairing.
        mHoverflyAudio = ReadColumn(subTableColors, mColumnHoverflyColor);
        mHoverflyTexture = ReadColumn(subTableColors, mColumnHoverflyTex);
        mTotalTextures = mHoverflyTexture.Count;

        //////////////// OBJECT TABLE //////////////////

        // Obtain specific type table for the types that can be in one game

        fieldIndex = table.GetFieldIndex(mColumnBodyTable);
        tableName = table.GetValue<string>(fieldIndex, mLevel - 1);

        UtTable subTableBodies = tables[tableName];

        mHoverflyType = ReadColumn(subTableBodies, mColumnHoverflyObject);
        // Runs after mGroupName is set, because the scene lookup uses it. It appends to mSplines
        // without clearing it first.
        GenerateSplineCollection();
       
        mIsLoaded = true;
    }

    private ArrayList ReadColumn(UtTable subTable, string columnName)
    {
        ArrayList arrayList = new ArrayList();

        int fieldIndex = subTable.GetFieldIndex(columnName);
        // The field index is looked up before this check. An empty sub-table gives an empty list
        // and a log line.
        if (subTable.pRecordCount == 0)
        {
            Debug.Log("UtCaLevelInfo: Can not read sub-table in XML - No records in the sub-table");
            return arrayList;
        }

        for (int i = 0; i < subTable.pRecordCount; i++)
        {
            arrayList.Add(subTable.GetValue<string>(fieldIndex, i));
        }
        return arrayList;
    }

    // random color obtainer...
    
    public void GetRandomTextures(out ArrayList correctColors, out ArrayList inCorrectColors)
    {
        System.Random rand = new System.Random();
        int randomIndex = 0;
        int audioIndex = 0;
        int j = 0;
        
        // The draws remove entries from this copy, so the master texture list stays whole for
        // later calls.
        ArrayList textures = (ArrayList)mHoverflyTexture.Clone();
        mCorrectColors = new ArrayList();
        mIncorrectColors = new ArrayList();
        
 
        for (j = 0; j < mNumCorrectColors; j++)
        {
            // The upper bound is exclusive and shrinks by one per pick, matching the removals.
            // With 5 textures the first pick is from 0..4 and the second from 0..3.
            randomIndex = rand.Next(0, mTotalTextures - j);
            // Picks are added to fresh lists made at the start of each call.
            mCorrectColors.Add( (string)textures[randomIndex]);
            audioIndex = mHoverflyTexture.IndexOf(textures[randomIndex]);
            textures.RemoveAt(randomIndex);
        }

        // Takes the audio at the index of the last correct pick, so the two lists must be in the
        // same row order. That index is the pick's row in the original texture list. With zero
        // correct colours, the index stays 0.
        mCorrectAudio = (string)mHoverflyAudio[audioIndex];

        // j carries on from the correct count, so the bound still matches the copy's size. With 5
        // textures, 2 correct and 2 incorrect, the bounds run 5, 4, 3, 2, and no colour lands in
        // both lists.
        for (int i = 0; i < mNumInCorrectColors; i++, j++)
        {
            randomIndex = rand.Next(0, mTotalTextures - j);
            mIncorrectColors.Add((string)textures[randomIndex]);
            textures.RemoveAt(randomIndex);
        }

        // The out parameters get the same list objects that pCorrectColors and pIncorrectColors
        // now return.
        correctColors = mCorrectColors;
        inCorrectColors = mIncorrectColors;
    }

    // random spline generator, obtains a set of predefined splines
    public ArrayList GetRandomSplines()
    {
        System.Random rand = new System.Random();
        // Draws mMaxHoverflies spline names without repeats, removing each pick from this copy.
        ArrayList splines = (ArrayList)mSplines.Clone();
        ArrayList returnSpline = new ArrayList();
        int randomNumber = 0;

        for (int i = 0; i < mMaxHoverflies; i++)
        {
            // The range shrinks with splines.Count after each removal, so the picks stay distinct.
            randomNumber = rand.Next(0, splines.Count);
            returnSpline.Add( (string)splines[randomNumber]);
            splines.RemoveAt(randomNumber);
        }

        return returnSpline;
    }

    public string GetRandomType()
    {
        // random type
        System.Random rand = new System.Random();
        // Draws with replacement, so repeated calls can return the same type.
        int randomNumber = rand.Next(0, mHoverflyType.Count);

        return (string)mHoverflyType[randomNumber];
    }

    private void GenerateSplineCollection()
    {
        // GameObject.Find matches only active objects. If no object has the group name, the spline
        // list stays empty.
        GameObject parent = GameObject.Find(mGroupName);
        if (parent == null)
            return;

        // Activates the group and all its children so GetComponentsInChildren, which skips
        // inactive objects by default, sees every spline.
        parent.SetActiveRecursively(true);

        Component[] splines = parent.GetComponentsInChildren(typeof(SplineControl));

        foreach (Component spline in splines)
        {
            // Stores the names of the game objects that carry the splines, not the components, so
            // callers look the splines up again by name.
            mSplines.Add(spline.name);
        }
    }

}
