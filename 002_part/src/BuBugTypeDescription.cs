/// <summary>
/// Holds a bug color, shape and desired count, set once in the constructor and then only read.
/// </summary>
public class BuBugTypeDescription
{
	int mColor;
	int mShape;
	int mNumDesired;
	
	public BuBugTypeDescription(int bugColor, int bugShape, int num)
	{
		mColor = bugColor;
		mShape = bugShape;
		mNumDesired = num;
	}
	
	public int GetColor()
	{
		return mColor;
	}
	
	public int GetShape()
	{
		return mShape;
	}
	
	public int GetNumDesired()
	{
		return mNumDesired;
	}
}
