using UnityEngine;

/// <summary>
/// A console command that unlocks all menu resources.
/// </summary>
public class MenuResConsole : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
		UiConsole.AddCommand(new MenuUnlock());
	}

	/// <summary>
	/// MenuUnlock
	/// </summary>
	private class MenuUnlock : UiConsole.Command
	{
		/// <summary>
		/// MenuUnlock
		/// </summary>
		public MenuUnlock()
			: base("Unlock Menu")
		{
		}

		public override string Help()
		{
			return "Unlock Menu";
		}

		public override void Execute(string[] args)
		{
			// A static flag that this command only ever sets to true; it stays set until other
			// code clears it.
			CoBundleLoader._ForceUnlockAll = true;
			UiConsole.WriteLine("- Menu Res UnLocked.");
		}
	}
}
