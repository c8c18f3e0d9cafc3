/// <summary>
/// The parts of the player's house, in the order the house and its save data hold them; NUM is
/// their count.
/// </summary>
public enum HousePartType
{
    Roof,
    Base,
    Door,
    Mailbox,
    Window,
    Fence,
    NUM
}
