using System;
using UnityEngine;

[System.Serializable]
public class GrQuestion
{
    public GrQuestionType _Type; // this question will be chosen between one of these tyupes
    public GrFoodType[] _Categories; // it?ll be from one of these categories.
    public int _MaxNumber = 3;
    public int mNumberReq; // random number from 1 to _MaxNumber
    public GrFoodType mType;    // random sub cateogory item(s) - That is, type of item within the category selected
    public UiItem mCheckItem;      // the coresponding check mark we use at the bottom
    public int mIndex = -1; // index upon the generation -1 is no specific index


    public GrQuestion()
    {
    }

    // Instance methods
    public void Generate(GrLevelQuestion db)
    {
        // count is shared by both retry loops, so together they get about 100 tries.
        int count = 0;
        mNumberReq = UnityEngine.Random.Range(1, _MaxNumber + 1);
        int catNum = 0;
        if (_Categories != null)
        {
            catNum = _Categories.Length;
        }
        // NA with index -1 starts the loop; this assumes db.IsUsed reports that pair as used.
        mType = GrFoodType.NA;
        mIndex = -1;
        while (db.IsUsed(mType, mIndex))
        {
            if (count > 100)
            {
                UnityEngine.Debug.LogError("Couldn't find avaiable catergory");
                // After 100 failed tries this falls back to CANDY even if it is already used.
                mType = GrFoodType.CANDY;
                break;
            }
            if (catNum == 0)
            {
                mType = (GrFoodType)UnityEngine.Random.Range(0, db.mNumCats);
            }
            else
            {
                mType = _Categories[UnityEngine.Random.Range(0, catNum)];
            }
            count++;
        }

        // ANY asks for a specific item half the time; otherwise mIndex stays -1, meaning any item
        // of the type.
        if (_Type == GrQuestionType.ITEM || (_Type == GrQuestionType.ANY && UnityEngine.Random.value >= 0.5f))
        {
            // Picks among 0 to db.mNumItems - 1.
            mIndex = UnityEngine.Random.Range(0, db.mNumItems);
            while (db.IsUsed(mType, mIndex))
            {
                count++;
                if (count > 100)
                {
                    UnityEngine.Debug.LogError("Couldn't find avaiable item");
                    // Fallback item 5 is used without checking it against db.mNumItems.
                    mIndex = 5;
                    break;
                }
                mIndex = UnityEngine.Random.Range(0, db.mNumItems);
            }
        }

        db.SetUsed(mType, mIndex, _Type);
    }

    public bool IsMet()
    {
        return mNumberReq == 0;
    }

    // mNumber tells us how many of this particular question item we need before we resolve the question.
    public bool PlaceFood(GrFoodSelection fs)
    {
        if (mType != fs.mType)
        {
            return false;
        }

        if (mIndex != -1 && fs.mIndex != mIndex)
        {
            return false;
        }

        if (IsMet())
        {
            fs.mEnough = true;
            return false;
        }

        // Counts down to 0; with mNumberReq = 3, the third match shows the check mark.
        mNumberReq--;
        // From the second placed item of this food on, the clip in mNameSoundS is used.
        if (fs.GetNumPlaced() > 0)
        {
            fs.mNameSound = fs.mNameSoundS;
        }

        if (IsMet())
        {
            mCheckItem.SetVisibility(true);
        }

        return true;
    }
}
