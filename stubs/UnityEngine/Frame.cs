// Stand-in for the Unity engine's renderer: records what a frame draws, for the Player to print.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Frame
	{
		public struct Text { public string text; public int x, y; }

		public static readonly List<Text> Texts = new List<Text>();
		// Characters drawn as pictures (number sprites), with what they show.
		public static readonly List<Text> Pictures = new List<Text>();
		public static int Images;
		public static int Shapes;

		public static void Begin() { Texts.Clear(); Pictures.Clear(); Images = 0; Shapes = 0; }
		public static void DrawString(string text, int x, int y) { Texts.Add(new Text { text = text, x = x, y = y }); }
		public static void DrawPicture(string text, int x, int y) { Pictures.Add(new Text { text = text, x = x, y = y }); }
		public static void DrawImage() { Images++; }
		public static void DrawShape() { Shapes++; }
	}
}
