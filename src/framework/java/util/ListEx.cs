using System.Collections;

namespace java.util
{
	public static class ListEx
	{
		// True when index is a valid position in the list.
		public static bool CheckLength(this IList list, int index)
		{
			return 0 <= index && index < list.Count;
		}
	}
}
