/// <summary>
/// How CmInterface.GetContent picks its records when no count is given: RANDOM picks one at random.
/// </summary>
public enum CmRetrieveType
{
    RANDOM
}
