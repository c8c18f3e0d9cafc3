/// <summary>
/// Wii Nintendo common constants with the old code base.
/// </summary>
public enum WiiMessage
{
    NO_ERROR = 0,
    DISC_01 = 1,
    DISC_02 = 2,
    DISC_03 = 3,
    DISC_04 = 4,
    CONT_01 = 5,
    CONT_02 = 6,
    CONT_03 = 7,
    CONT_04 = 8,
    CONT_05 = 9,
    CONT_06 = 10,
    CONT_07 = 11,
    CONT_08 = 12,
    CONT_09 = 13,
    CONT_10 = 14,
    CONT_11 = 15,
    NAND_01 = 16,
    NAND_02 = 17,
    NAND_03 = 18,
    NAND_07 = 19,
    NAND_08 = 20,
    NAND_11 = 21,
    NAND_12 = 22,
    /// <summary>
    /// TOTAL_MESSAGES is a count, not a message; codes 1 to 22 are contiguous, so it can size a
    /// table indexed by code.
    /// </summary>
    TOTAL_MESSAGES = 23,
}

public enum WiiNVSceneName
{
    SN_NEIGHBORHOOD,    // 0
    SN_TOWN,            // 1
    SN_PETLAND,         // 2
    SN_BEACH,           // 3
    SN_JUNGLE,          // 4
    SN_MYHOUSE,         // 5
    /// <summary>
    /// SN_COUNT is the number of save scenes and a loop bound, never a real scene.
    /// </summary>
    SN_COUNT,           // 6
}

public enum WiiNVState
{
    /// <summary>
    /// ERROR is negative so it stays apart from the zero-based working states.
    /// </summary>
    ERROR = -1,
    READY = 0,
    WRITING,
    READING,
    DELETING,
}

public enum WiiState
{
    STARTUP = 0,
    READY,
    HOME,
    ENDHOME,
    RESET,
    SHUTDOWN,
    WAIT,
    DVDERROR,
    FATALERROR,
    WIIMOTEERROR,
    NANDERROR,

    /// <summary>
    /// The names the menus read the states under: a restart is the RESET state, a NAND error waits
    /// for the player to reset the data or go back to the Wii Menu (ResetToMenu) and holds the
    /// menus back meanwhile (Downloading), and the HOME menu states stop a game movie.
    /// </summary>
    Restart = RESET,
    ResetToMenu = NANDERROR,
    Downloading = NANDERROR,
    GAME_MOVIE_PLAYING = HOME,
    GAME_MOVIE_LOAD_PLAY = ENDHOME
}

public enum WiiSystemFlags
{
    /// <summary>
    /// Each flag is its own bit, so several can be set at once and must be combined and tested with
    /// bitwise operators.
    /// </summary>
    NONE = 0,
    RESET_BUTTON = (1 << 0),
    POWER_BUTTON = (1 << 1),
    HOME_BUTTON = (1 << 2),
    PAUSED = (1 << 3),

    /// <summary>
    /// The pause menu sets PAUSED as Paused; the lessons read it as UPDATE_TIMEOUT (their frame
    /// work stops) and HELP_ACTIVE (their clicks are ignored).
    /// </summary>
    Paused = PAUSED,
    UPDATE_TIMEOUT = PAUSED,
    HELP_ACTIVE = PAUSED,
}
