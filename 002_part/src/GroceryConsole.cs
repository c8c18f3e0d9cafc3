/*
 * Registers a console command that sets the level on the grocery store object found by name, and
 * reports success or failure through the console output.
 */
using System.Globalization;
using UnityEngine;

public class GroceryConsole : MonoBehaviour
{
    public GroceryConsole()
    {
    }

    void Start()
    {
        UiConsole.AddCommand(new SetLevel());
    }

    class SetLevel : UiConsole.Command
    {
        public SetLevel()
            : base("Set Grocery Level")
        {
        }

        override public string Help()
        {
            return "Set Grocery Level <level number>";
        }

        override public void Execute(string[] args)
        {
            if (args != null && args.Length > 0)
            {
                int id = int.Parse(args[0], System.Globalization.NumberStyles.Number);
                // Only levels 0 through 5 are accepted; for example an argument of 6 falls through
                // to the failure message.
                if (id >= 0 && id < 6)
                {
                    GameObject go = GameObject.Find("PfUiGroceryStore");
                    if (go != null)
                    {
                        UiGroceryStore main = (UiGroceryStore)go.GetComponent("UiGroceryStore");
                        main.mLevel = id;
                        UiConsole.WriteLine("- Grocery level set to " + id);
                        return;
                    }
                }
            }
            // Reached when no argument is given, the level is out of range, or no store object is
            // found in the scene.
            UiConsole.WriteLine("- Grocery level set failed.");
        }
    }

	

}
