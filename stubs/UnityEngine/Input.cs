// Stand-in for the Unity engine's UnityEngine.Input: the Player sets the state of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> keys_ = new HashSet<KeyCode>();
		static bool mouse_, second_;

		// Unity's convention: pixels, origin at the bottom left of the screen.
		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButton(int button) { return button == 0 && mouse_; }
		public static int touchCount { get { return (mouse_ ? 1 : 0) + (mouse_ && second_ ? 1 : 0); } }
		// The fingers down: the first is the mouse. As on Unity, an index past the fingers down is refused.
		public static Touch GetTouch(int index) { if (index < 0 || index >= touchCount) throw new System.ArgumentException("Index out of bounds."); return new Touch { fingerId = index, position = index == 0 ? mousePosition : secondPosition_ }; }
		static Vector3 secondPosition_;
		public static bool GetKey(KeyCode key) { return keys_.Contains(key); }

		// Set by the Player (or a test) before each frame.
		public static void SetMouse(bool down, float x, float y) { mouse_ = down; mousePosition = new Vector3(x, y, 0); }
		// A second finger (while the first is down): a pinch.
		public static void SetSecondTouch(bool down, float x, float y) { second_ = down; secondPosition_ = new Vector3(x, y, 0); }
		public static void SetKey(KeyCode key, bool down) { if (down) keys_.Add(key); else keys_.Remove(key); }
	}

	public enum KeyCode { None, Escape, Return, Space, UpArrow, DownArrow, LeftArrow, RightArrow, Backspace, Menu, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public struct Touch
	{
		public int fingerId;
		public Vector3 position;
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public static class Screen
	{
		// The device's screen in pixels; the Player may set it.
		public static int width = 640;
		public static int height = 960;
	}
}
