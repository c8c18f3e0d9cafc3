/*
 * Holds one level's grocery questions, with item and category "used" flags that its questions read
 * and set through this object. LoadFromTable builds the questions from a table. GenerateQuestions
 * resets the flags and lets each question Generate itself for UI slots 1 to 4, showing each one's
 * item picture, sound and required count. PlaceFood and IsAllMet hand the work to the questions in
 * array order.
 */
using UnityEngine;
using System;

[Serializable]
public class GrLevelQuestion
{
  public GrQuestion[] _Question;

  /// <summary>
  /// Flat per-item flags, indexed as category × mNumItems + item; with six items, category 2 item 3
  /// is entry 15.
  /// </summary>
  bool[] mUsedFlag = null;
  /// <summary>
  /// Per-category flags; a marked category makes every item in it report as used.
  /// </summary>
  bool[] mUsedCatFlag = null;
  public int mNumCats = 4;
  public int mNumItems = 6;

  public void ClearFlags()
  {
    // The arrays are rebuilt from the current mNumItems, so a size set by LoadFromTable takes
    // effect here. IsUsed and SetUsed need this to have run once.
    mUsedFlag = new bool[mNumCats * mNumItems];
    mUsedCatFlag = new bool[mNumCats];

    for (int i = 0; i < (mNumItems * mNumCats); i++)
    {
      mUsedFlag[i] = false;
    }
    for (int i = 0; i < mNumCats; i++)
    {
      mUsedCatFlag[i] = false;
    }
  }

  public void GenerateQuestions(UiGroceryStore ui)
  {
    ClearFlags();
    string strNum = "Number";
    string strSel = "Sel";
    string strCheck = "Check";
    // There are four UI slots with name suffixes 1 to 4; slots beyond the question count are
    // hidden, and questions past the fourth get no slot.
    for (int i = 1; i < 5; i++)
    {
      UiItem item = ui.FindItem(strSel + i.ToString());
      UiItem check = ui.FindItem(strCheck + i.ToString());
      UiText num = (UiText)ui.FindItem(strNum + i.ToString());
      if ((i - 1) < _Question.Length)
      {
        _Question[i - 1].mCheckItem = check;
        _Question[i - 1].Generate(this);
        item.SetTexture(ui.GetItemTexture(_Question[i - 1].mType, _Question[i - 1].mIndex));
        item.SetToolTipSound(ui.GetItemSound(_Question[i - 1].mType, _Question[i - 1].mIndex));
        num.SetText(_Question[i - 1].mNumberReq.ToString());
        item.SetInteractive(true);
        item.SetVisibility(true);
        num.SetVisibility(true);
        num.SetInteractive(true);
        // The spoken number is chosen by count minus one, so mNumberReq must lie between 1 and the
        // length of _Number.
        num.SetToolTipSound(ui._UISoundFXs._Number[_Question[i - 1].mNumberReq - 1]);
      }
      else
      {
        item.SetVisibility(false);
        num.SetVisibility(false);
      }
      check.SetVisibility(false);
    }
  }

  public bool PlaceFood(GrFoodSelection fs)
  {
    // The food goes to the first question that accepts it.
    foreach(GrQuestion gr in _Question)
    {
      if (gr.PlaceFood(fs))
        return true;
    }
    return false;
  }

  public bool IsAllMet()
  {
    foreach (GrQuestion gr in _Question)
    {
      if (!gr.IsMet())
        return false;
    }
    return true;
  }

  public bool IsUsed(GrFoodType gt, int idx)
  {
    // NA always reports used. A negative index asks about the whole category, and an item counts
    // as used when its category is marked.
    if (gt == GrFoodType.NA)
    {
      return true;
    }
    if (idx >= 0)
    {
      if (mUsedCatFlag[(int)gt])
      {
        return true;
      }
      return mUsedFlag[(int)gt * mNumItems + idx];
    }
    else
    {
      return mUsedCatFlag[(int)gt];
    }
  }

  public void SetUsed(GrFoodType gt, int idx, GrQuestionType qtype)
  {
    if (gt == GrFoodType.NA)
      return;
    if (idx >= 0)
    {
      int fidx = (int)gt * mNumItems + idx;
      mUsedFlag[fidx] = true;

      // An ANY question on one item claims the whole category too.
      if (qtype == GrQuestionType.ANY)
        mUsedCatFlag[(int)gt] = true;
    }
    else
    {
      mUsedCatFlag[(int)gt] = true;
    }
  }

  static public GrFoodType GetCatFromString(string st)
  {
    if (st == "Fruits")
    {
      return GrFoodType.FRUIT;
    }
    else if (st == "Veggies")
    {
      return GrFoodType.VEGGIE;
    }
    else if (st == "Foods")
    {
      return GrFoodType.FOOD;
    }
    else if (st == "Candies")
    {
      return GrFoodType.CANDY;
    }
    // An unknown name is logged and falls back to FRUIT.
    Debug.LogError("Unknown Food Type = " + st);
    return GrFoodType.FRUIT;
  }

  public void LoadFromTable(int maxNumItems, UtTable tb)
  {
    mNumItems = maxNumItems;
    int c = tb.GetRecordCount();
    _Question = new GrQuestion[c];
    for (int i = 0; i < c; i++)
    {
      _Question[i] = new GrQuestion();
      // Column 0 holds the question type as an int, column 1 the max number, and column 2 an array
      // of category names; an empty array leaves _Categories unset.
      _Question[i]._Type = (GrQuestionType)tb.GetValue<int>(0, i);
      _Question[i]._MaxNumber = tb.GetValue<int>(1, i);
      int arrSize = tb.GetArraySize(2, i);
      if (arrSize > 0)
      {
        _Question[i]._Categories = new GrFoodType[arrSize];
        for (int j = 0; j < arrSize; j++)
          _Question[i]._Categories[j] = GetCatFromString(tb.GetArrayElementValue<string>(2, i, j));
      }
    }
  }
}
