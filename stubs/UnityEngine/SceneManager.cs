// Stand-in for the Unity engine's SceneManager: the Player holds one scene, the one the application component lives in.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
		public string path { get; internal set; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		public static int sceneCount { get { return 1; } }

		public static Scene GetSceneAt(int index) { return new Scene { buildIndex = 0, name = "Main", path = "Assets/Main.unity" }; }
	}
}
