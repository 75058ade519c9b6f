using java.lang;

namespace java.util
{
	// java.util.Random's 48-bit linear congruential generator, so a seed gives Java's sequence.
	public class JRandom
	{
		const long MULTIPLIER = 0x5DEECE66DL;
		const long MASK = (1L << 48) - 1;
		long seed_;

		public JRandom()
		{
			SetSeed(JSystem.CurrentTimeMillis() ^ System.Environment.TickCount64 * 181783497276652981L);
		}

		public void SetSeed(long seed)
		{
			seed_ = (seed ^ MULTIPLIER) & MASK;
		}

		public int NextInt()
		{
			seed_ = (seed_ * MULTIPLIER + 0xBL) & MASK;
			return (int)(seed_ >> 16);
		}
	}
}
