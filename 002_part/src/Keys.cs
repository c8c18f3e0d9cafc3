/// <summary>
/// List of all possible key presses
/// </summary>
public enum Keys
{
    /// <summary>
    /// The keys run right, down, left, up as values 0 to 3.
    /// </summary>
    KEY_RIGHT,
    KEY_DOWN,
    KEY_LEFT,
    KEY_UP
}
