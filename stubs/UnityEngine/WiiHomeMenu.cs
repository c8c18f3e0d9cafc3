// Stand-in for the engine: WiiHomeMenu, the console's HOME menu. It shows nothing: the menu closes at once.
namespace UnityEngine
{
    public static class WiiHomeMenu
    {
        public static void Show()
        {
            Debug.Log("WiiHomeMenu.Show: the HOME menu opens and closes");
        }
    }
}
