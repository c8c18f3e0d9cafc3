/*
 * Holds the fixed platform error and save prompt text as one flat array of display lines, with two
 * 23-entry uint tables beside it. If each position in the two tables is read as a start and a
 * count, each block starts where the previous one ends, and together they cover all 56 lines. For
 * example, position 4 gives start 4 and 5 lines, the block from "An error has occurred." through
 * "instructions."; position 0 has a count of zero. Placeholders in angle and curly brackets are
 * left in the text as written.
 */
using UnityEngine;

public class WiiMessages
{
  public static uint[] WiiDisplayStringIndex =
  {
    0,
    0,
    1,
    2,
    4,
    9,
    10,
    11,
    12,
    14,
    16,
    20,
    24,
    28,
    29,
    31,
    32,
    34,
    40,
    45,
    50,
    52,
    54
  };

  /// <summary>
  /// Same length and order as WiiDisplayStringIndex; each value plus the matching start gives the
  /// next position's start, for example 2 + 2 = 4.
  /// </summary>
  public static uint[] WiiDisplayStringLines =
  {
    0,
    1,
    1,
    2,
    5,
    1,
    1,
    1,
    2,
    2,
    4,
    4,
    4,
    1,
    2,
    1,
    2,
    6,
    5,
    5,
    2,
    2,
    2
  };
  
  /// <summary>
  /// Blank "  " entries and lines starting with "*" are separate entries, so they are counted in
  /// the line totals.
  /// </summary>
  public static string[] WiiDisplayMessages =
  {
    "Please insert the JumpStart Pet Rescue disc.",
    "Please insert the JumpStart Pet Rescue disc.",
    "The Game Disc could not be read",
    "Refer to the Wii Operations Manual for details",
    "An error has occurred.",
    "Press the Eject Button, remove the Game Disc,",
    "and turn off the power to the console.",
    "Please read the Wii Operations Manual for further",
    "instructions.",
    "Connect <X> to the Wii Remote.",
    "<X> is required.",
    "Do not insert or remove the extension controller.",
    "The Wii Remote is experiencing an error.",
    "Refer to the Wii Operations Manual for details.",
    "The Wii Remote memory either contains",
    "\tNO data or is corrupted.",
    "Data for a game other than <current Game Title>",
    "is currently in Wii Remote memory. Overwrite data?",
    "*YES",
    "*NO",
    "Data for another game is currently in Wii",
    "Remote memory. Overwrite data?",
    "*YES",
    "*NO",
    "Data for <Game Title> is already in Wii",
    "Remote memory. Overwrite data?",
    "*YES",
    "*NO",
    "The battery charge is running low.",
    "Communications with the Wii Remote have",
    "been interrupted.",
    "Press {1} and {2} Buttons simultaneously.",
    "Saving in progress. Please do not touch the",
    "Power Button or RESET.",
    "There is not enough available space in Wii",
    "system memory. Create 1 block of free space",
    "either by moving data to an SD Card or deleting",
    "data in the Wii console's Data Management screen.",
    "  ",
    "Press {A} to go to the Wii Menu Data Management Screen",
    "There is not enough available space in Wii system",
    "memory. Either move data to an SD Card or delete",
    "data in the Wii console's Data Management screen.",
    "  ",
    "Press {A} to go to the Wii Menu Data Management Screen",
    "The file cannot be used because the data is",
    "corrupted.",
    "  ",
    "Press {A} to Delete File or",
    "Press {B} to return to Wii Menu",
    "The Wii system memory has been damaged.",
    "Refer to the Wii Operations Manual for details.",
    "Could not access Wii system memory.",
    "Refer to the Wii Operations Manual for details.",
    "An error occurred while accessing Wii system memory.",
    "Refer to the Wii Operations Manual for details."
  };
}
