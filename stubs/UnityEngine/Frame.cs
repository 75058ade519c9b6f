// Stand-in for the Unity engine's renderer: records what a frame draws, for the Player to print.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Frame
	{
		public struct Text { public string text; public int x, y; }

		public static readonly List<Text> Texts = new List<Text>();
		public static int Images;
		public static int Shapes;

		public static void Begin() { Texts.Clear(); Images = 0; Shapes = 0; }
		public static void DrawString(string text, int x, int y) { Texts.Add(new Text { text = text, x = x, y = y }); }
		public static void DrawImage() { Images++; }
		public static void DrawShape() { Shapes++; }
	}
}
