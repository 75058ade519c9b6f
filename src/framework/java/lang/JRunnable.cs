namespace java.lang
{
	public interface JRunnable
	{
		void Run();
	}
}
