/// <summary>
/// Which type of question (grab item, grab category, or grab any)
/// </summary>
public enum GrQuestionType { ITEM, CATEGORY, ANY }
