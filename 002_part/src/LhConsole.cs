/*
 * Registers a "reward item" console command at Start. Running it looks up the LhLessonMenu on the
 * PfLearningHouse object, keeps it in a static field shared by every instance, and passes it the
 * reward index.
 */
using UnityEngine;

public class LhConsole : MonoBehaviour 
{
	void Start()
	{
		UiConsole.AddCommand( new RewardItem() );
	}
	
	class RewardItem : UiConsole.Command
	{
		static LhLessonMenu mLhLessonMenu = null;
		
		public RewardItem() : base( "reward item" ) { }
		
		public override string Help()
		{
			return "Reward Item <rewardIndex>";
		}
		
		public override void Execute( string[] args )
		{
			// Stays -1 when no argument is given. A given argument is parsed with 0 as the
			// fallback and clamped to 0 or more.
			int rewardIndex = -1;
			
			if( args != null && args.Length > 0 )
			{
				rewardIndex = UtStringUtil.ParseForNumber<int>(args[0], 0);
				if (rewardIndex < 0)
					rewardIndex = 0;
			}
			
			GameObject house = GameObject.Find( "PfLearningHouse" );
			if( mLhLessonMenu == null && house != null )
				mLhLessonMenu = (LhLessonMenu) house.GetComponent( "LhLessonMenu" );
			
			if( mLhLessonMenu == null )
			{
				UiConsole.WriteLine("ERROR: Couldn't find LearningHouse object");
			}
			else
			{
				mLhLessonMenu.GetCurrentDecor(rewardIndex);
			}
		}
	}
}
