/*
 * Keeps one lazily created lineup manager, and its parameterless Start always passes 1 to Start.
 */
using bririlin.unity.system.lineup.ui;

namespace system.lineup
{
	public class MyLineup : bririlin.unity.system.lineup.ui.LineupManager
	{		
		internal  MyLineup() 
		{
		}
				
		public static MyLineup GetInstance()
		{
			if ( instance_ == null ) {
				instance_ = new MyLineup();
			}
			return (MyLineup)instance_;
		}

		public new void Start()
		{
			Start( 1 );
		}
	}
}
