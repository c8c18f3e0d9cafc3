/// <summary>
/// The way the player plays the chosen slot, kept through a restart in WiiFrameUpdate.pGameMode.
/// The files read the modes under several names; names that mean one mode share its value.
/// </summary>
public enum GameMode
{
    /// <summary>
    /// No mode chosen: the first start, or the player ended the game from the pause menu. The
    /// startup treats it as a fresh start (Restart) and reloads no slot.
    /// </summary>
    NONE = 0,
    Restart = NONE,

    /// <summary>
    /// Story mode: quests run, the story's progress is saved, the levels open in turn and the cut
    /// scenes follow the story.
    /// </summary>
    STORY = 1,
    Story = STORY,
    ACTION = STORY,
    NORMAL = STORY,
    Normal = STORY,
    MAIN = STORY,
    INSTORE = STORY,

    /// <summary>
    /// Explore mode: the world without the quests.
    /// </summary>
    EXPLORE = 2,
}
