using UnityEngine;

/// <summary>
/// Console commands that switch the tutorial completed check
/// and reset the tutorial completion data.
/// </summary>
public class TutorialMgrConsole : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
	    // Commands are registered only when this component starts, so the console knows them only
	    // while it is in the scene.
	    UiConsole.AddCommand(new CompletedCheck());
		UiConsole.AddCommand(new ResetData());
	}

	//웃 Private Classes ----------------------------

	/// <summary>
	/// CompletedCheck
	/// </summary>
	private class CompletedCheck : UiConsole.Command
	{
		public CompletedCheck()
			: base("Tutorial Completed Check")
		{
		}

		public override string Help()
		{
			return "Tutorial Completed Check 1/0";
		}

		public override void Execute(string[] args)
		{
		    // Cleared first, so any argument other than "1", or none at all, leaves
		    // mIgnoreCompletedCheck false.
		    TutorialManager.mIgnoreCompletedCheck = false;
			if (args != null && args.Length > 0)
			{
				if (args[0] == "1")
				{
					TutorialManager.mIgnoreCompletedCheck = true;
				} 
			}
			UiConsole.WriteLine("---- Tutorial Completed Check siwtched to " + TutorialManager.mIgnoreCompletedCheck);
		}
	}

	private class ResetData : UiConsole.Command
	{
		public ResetData()
			: base("Tutorial Completed Reset")
		{
		}

		public override string Help()
		{
			return "Tutorial Completed Reset";
		}

		public override void Execute(string[] args)
		{
            // Only the stored completion data is reset; the ignore flag above is left as it is.
            ProductData.ResetTutorial();
			UiConsole.WriteLine("---- Tutorial Completion Data reseted ");
		}
	}
}
