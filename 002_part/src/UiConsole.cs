using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Developer command console drawn with IMGUI; one instance survives scene loads and its history
/// and command list are static, shared by all instances.
/// </summary>
public class UiConsole : MonoBehaviour
{		
	// Size and position of console on open
	public Vector2 []_ViewSizes = {
	                              new Vector2 (570, 300),
	                              new Vector2 (800, 300),
	                              new Vector2 (570, 600),
	                              new Vector2 (1140, 300),
	                              new Vector2 (1140, 600)
	};
	
	/// <summary>
	/// These lists and mMaxHistorySize are never initialised in this class, so they must be set
	/// before any Add or WriteLine call.
	/// </summary>
	public static List<string> mCommandHistory = new List<string>();
	public static List<string> mDisplayHistory = new List<string>();
	public static List<Command> mCommandList = new List<Command>();
	public static int mMaxHistorySize = 100;
	public static GameObject mObject;
	
	// User command entered from keyboard
	private string mCommand;
	
	// User command keys after splitting string by spaces
	private string []mCommandKeys;

	// Where in the command history are we, used for arrow keys
	private int mCurIDx;
	
	// Scroll Position
	private Vector2 mScrollPos = new Vector2(0,0);
	private bool mShowEnd = true;
	
	public static bool _Visible = false;
	public static bool _Sizing = false;  // In sizing mode?  View is being resized.
	public static Rect _Rect = new Rect(0,0,570,300);	
	public static int _LineSpaceInPixels = 18;
	
	/// <summary>
	/// Zero or negative values leave that dimension unchanged, so a caller can set just one side.
	/// </summary>
	public static void SetWindowSize (int w, int h)
	{
		if ( w > 0 )
			_Rect.width = w;
		if ( h > 0 )
			_Rect.height = h;
	}
	
	public static void AddCommand (Command cmd)
	{
		// Duplicates are checked by reference unless Command overrides Equals, so two separately
		// built instances of one command both get added.
		if ( ! mCommandList.Contains(cmd) )
			mCommandList.Add(cmd);
	}
	
	public static void RemoveCommand (Command cmd)
	{
		mCommandList.Remove(cmd);
	}
	
	/// <summary>
	/// Saves command history up to the max mMaxHistorySize
	/// </summary>
	/// <param name='s'>
	/// command entered
	/// </param>
	public static void AddCommandHistory (string s)
	{
		// Trims only on exact equality; if the list is already past mMaxHistorySize it keeps
		// growing. A max of 0 drops nothing on the first add.
		if ( mCommandHistory.Count == mMaxHistorySize )
			mCommandHistory.RemoveAt(0);
		mCommandHistory.Add (s);
	}
	
	/// <summary>
	/// Displays text in the console
	/// </summary>
	/// <param name='s'>
	/// Line of text to display
	/// </param>
	public static void WriteLine (string s)
	{
		if ( mDisplayHistory.Count == mMaxHistorySize )
			mDisplayHistory.RemoveAt(0);
		mDisplayHistory.Add(s);
	}
	
	public static void ShowHelp ()
	{
		WriteLine("===== Command List =====");
		foreach ( Command c in mCommandList )
		{
			WriteLine(c.Help());			
		}
	}
	
	/// <summary>
	/// Disparate setup
	/// </summary>
	void Awake()
	{
		// A second console arriving with a new scene destroys itself so the first one keeps its
		// state.
		if ( mObject != null )
		{
			Object.Destroy(gameObject);
		}
		else
		{
			Object.DontDestroyOnLoad(gameObject);
			mObject = gameObject;
		}
	}
	
	// Use this for initialization
	void Start() 
	{
		// Meta command
		AddCommand (new SetConsoleSize());
		AddCommand (new CommandShowHelp());
	}
	
	// Update is called once per frame
	void Update()
	{		
		if ( _Sizing )
		{
			Vector3 mp = Input.mousePosition;
			int x = (int)mp.x;
			// Mouse input has its origin at the bottom left while GUI rects have it at the top
			// left, so y is flipped.
			int y = Screen.height - (int)Input.mousePosition.y;
			_Rect.width = x - _Rect.x;
			_Rect.height = y - _Rect.y;
			// The click that ends sizing is the one that sets the final size this frame.
			if ( Input.GetMouseButtonDown (0) ) 
			{ 
				_Sizing = false;
			}
		}
		
		// Opening needs Ctrl+Shift+` but closing needs only `, so the key toggles one way per
		// frame.
		if ( ! _Visible && Input.GetKeyUp (KeyCode.BackQuote) 
		    && ( Input.GetKey (KeyCode.LeftShift) && Input.GetKey (KeyCode.LeftControl) ) )	// Passing '`' ~ on US keyboards
			_Visible = true;
		else if ( _Visible && Input.GetKeyUp (KeyCode.BackQuote) )
			_Visible = false;
		
		if ( _Visible )
		{
			// Enter has been pressed, execute command
			if ( Input.GetKeyUp (KeyCode.Return) )
			{
				// Save and flush console command
				AddCommandHistory(mCommand);
				WriteLine(mCommand);
				Execute (mCommand);
				mCommand = "";
				// Points one past the newest entry, so the first Up arrow recalls the latest
				// command.
				mCurIDx = mCommandHistory.Count;
			}
			
			// Arrow up and down through command history
			if ( Input.GetKeyUp (KeyCode.UpArrow) && mCurIDx > 0 )
			{
				mCurIDx--;
				mCommand = mCommandHistory[mCurIDx];
			}
			// Down stops at the last entry rather than returning to an empty line.
			if ( Input.GetKeyUp (KeyCode.DownArrow) && mCurIDx < mCommandHistory.Count - 1 )
			{
				mCurIDx++;
				mCommand = mCommandHistory[mCurIDx];
			}
		}
	}
	
	void OnGUI()
	{
		if ( _Visible ) 
			_Rect = GUI.Window (0, _Rect, DoConsoleWindow, "Command Console");		
	}
	
	void DoConsoleWindow (int wid)
	{
		int x = 0;
		int margin = 5;
		int commandH = 20;
		int curY = 0;
		
		// Hard set a few different view sizes
		for ( x = 0; x < _ViewSizes.Length; x++ )
		{
			Rect view = new Rect(x * 50, 0, 50, 16);
			if ( GUI.Button (view, "View:"+x) )
				SetWindowSize ((int)_ViewSizes[x].x, (int)_ViewSizes[x].y);
		}
		
		Rect close = new Rect (_Rect.width - 20f, 0, 20, 16);
		if ( GUI.Button (close, "X") )
		{
			_Visible = false;
		}

		Rect sizeHandle = new Rect (_Rect.width - 20f, (int)_Rect.height - _LineSpaceInPixels, 20, 20);
		if ( GUI.Button( sizeHandle, "#" ) )
		{
			_Sizing = true;	
		}
		
		mCommand = GUI.TextField (new Rect(margin, (int)_Rect.height - _LineSpaceInPixels, 
		                                        _Rect.width - margin - 30, commandH), mCommand);
		
		// Set Scrolling
		float scrollHistoryHeight = _LineSpaceInPixels * mDisplayHistory.Count;
		// Scroll offset that shows the last line; negative while the history fits in the view.
		float bottomScrollPos = scrollHistoryHeight - ((int)_Rect.height - _LineSpaceInPixels - commandH);
		if ( mShowEnd )
			mScrollPos.y = bottomScrollPos;
		
		// Detect scroll changes
		GUI.changed = false;
		float prevScrollPos = mScrollPos.y;
		mScrollPos = GUI.BeginScrollView (new Rect(0,commandH,_Rect.width - margin, 
		                                           (int)_Rect.height - _LineSpaceInPixels - commandH), 
		                                  mScrollPos, 
		                                  new Rect (0,0, _Rect.width - 40, scrollHistoryHeight));
		// Only user scrolling turns auto follow on or off; new lines keep the view at the end
		// while it stays on.
		if ( GUI.changed )
		{
			// Turn off automatic end if we're scrolling up
			if ( mScrollPos.y >= prevScrollPos )
			{
				// Scrolling down within 10 pixels of the bottom turns follow back on.
				mShowEnd = (mScrollPos.y >= bottomScrollPos - 10);
			}
			else
			{
				mShowEnd = false;
			}
		}
		
		// Draw console history
		for ( x = 0; x < mDisplayHistory.Count; x++ )
		{
			Rect r = new Rect(margin, curY, _Rect.width - margin, 20);
			GUI.Label (r, mDisplayHistory[x]);
			curY += _LineSpaceInPixels;
		}
		GUI.EndScrollView();
		
		// Must come after the other controls so clicks on them are not taken as drags.
		GUI.DragWindow();
	}
	
	// Executes the commands
	void Execute (string s)
	{
		// An empty Enter is ignored, but it has already been written to history and display.
		if ( s.Length == 0 )
		{
			return;
		}

		// Command format is:  commandPhrase <arg1> <arg2> ... <argN>
		mCommandKeys = s.Split (" ".ToCharArray());
		
		if ( mCommandKeys.Length == 0 )
		{
			return;
		}

		if ( mCommandKeys[0] == "?" )
		{
			ShowHelp();
			return;			
		}
		
		// The first command in list order wins, so a shorter phrase can hide a longer one sharing
		// its prefix.
		foreach ( Command c in mCommandList )
		{
			string []keys = c.IsMatch(mCommandKeys);
			if ( keys != null )
			{
				c.Execute(keys);
				return;
			}
		}
		
		WriteLine ("!!!ERROR!!! Invalid command.");
	}
	
	/// <summary>
	/// Base for console commands; the phrase in the constructor is split by spaces into the words
	/// to match.
	/// </summary>
	public class Command
	{
		public virtual void Execute (string []args)
		{
		}
		
		public virtual string Help ()
		{
			string s = "";
			// This is the command's own mCommandKeys, not the console's, e.g. "Set Console Size "
			// with a trailing space.
			foreach ( string c in mCommandKeys )
			{
				s += c + " ";
			}
			return s;
		}
		
		// Command tester.
		// If the commandString matches command phrase, then the args are returned.
		// If the commandString doesn't match, null is returned.
		public string []IsMatch (string []cks)
		{
			int x;
			if ( mCommandKeys.Length == 0 )
				return null;
			if ( cks.Length < mCommandKeys.Length )
				return null;
			// Is command entered as long as test command phrase?
			for ( x = 0; x < mCommandKeys.Length; x++ )
			{
				// Each typed word may be a case-insensitive prefix of the phrase word, so "set con
				// s 800 600" matches and returns ["800","600"].
				if ( ! mCommandKeys[x].StartsWith(cks[x], System.StringComparison.OrdinalIgnoreCase) )
					return null;
			}
			// x equals the phrase length here, so the remaining typed words become the arguments,
			// possibly none.
			string []args = new string [cks.Length - x];
			// Grab rest of args
			for ( int i = x; i < cks.Length; i++ )
				args [i-x] = cks[i];
			return args;
		}
		
		public Command (string cstring)
		{
			mCommandKeys = cstring.Split(" ".ToCharArray());
		}
		
		// Holds the command phrase split by spaces
		public string []mCommandKeys;
	};
	
	#region Commands
	// Sets size of console window
	private class SetConsoleSize : Command
	{
		public SetConsoleSize () : base ("Set Console Size")
		{
		}
		public override string Help ()
		{
			return "Set Console Size <width> < height>";
		}
		public override void Execute (string []args)
		{
			if ( args != null )
			{
				int x = 0, y = 0;
				if ( args.Length > 0 )
					x = int.Parse(args [0], System.Globalization.NumberStyles.Number);
				if ( args.Length > 1 )
					y = int.Parse(args [1], System.Globalization.NumberStyles.Number);
				SetWindowSize (x ,y);
			}
		}
	}
	
	// Shows basic help info
	private class CommandShowHelp : Command
	{
		public CommandShowHelp () : base ("Help")
		{
		}
		public override string Help ()
		{
			return "Help";
		}
		public override void Execute (string []args)
		{
			UiConsole.ShowHelp ();
		}
	}
	
	#endregion
}
