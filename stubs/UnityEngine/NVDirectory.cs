// Stand-in for the engine: NVDirectory, the console's storage (NAND) folder of the game.
namespace UnityEngine
{
    public static class NVDirectory
    {
        /// <summary>The game's storage folder: Folders.Save.</summary>
        public static string home
        {
            get { return Folders.Save; }
        }
    }
}
