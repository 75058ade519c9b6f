using System;

namespace java.util
{
	public static class JTool
	{
		// Java's `new E[d0][d1]...`: a jagged array of type T with every given level allocated.
		public static T MakeArray<T>(params int[] dims)
		{
			return (T)(object)Make(typeof(T), dims, 0);
		}

		static Array Make(Type type, int[] dims, int level)
		{
			Type element = type.GetElementType();
			Array a = Array.CreateInstance(element, dims[level]);
			if (level + 1 < dims.Length) {
				for (int i = 0; i < a.Length; i++) a.SetValue(Make(element, dims, level + 1), i);
			}
			return a;
		}
	}
}
