namespace sg
{
	public static class MonkeyMC
	{
		public static bool B_GameUpdateWaiting = false;
	}
}
