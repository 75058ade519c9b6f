// Stand-in for the maker's club app hand-off: there is no club activity on this player, so none ever finishes.
namespace system.form
{
	public static class BririlinClub
	{
		public static bool FinishActivity()
		{
			return false;
		}
	}
}
