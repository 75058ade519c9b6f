/*
 * Runs one-time setup on the first Awake of any instance: it installs the Android binding,
 * forwards scene load and unload events with index, name, path and load mode to UnityDependency,
 * and gives it delegates for scene count, scene lookup and JSON serialization.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
	public sealed class TapjoyUnityInit : MonoBehaviour {
		private static bool initialized = false;

		private void Awake() {
			// The static flag is shared by every instance, so later components skip setup and the
			// scene handlers are never subscribed twice.
			if (!initialized) {
				initialized = true;
				ApiBindingAndroid.Install();

				SceneManager.sceneLoaded += (scene, mode) => {
					UnityDependency.OnSceneLoaded(scene, scene.buildIndex, scene.name, scene.path, (int)mode);
				};
				SceneManager.sceneUnloaded += (scene) => {
					UnityDependency.OnSceneUnloaded(scene, scene.buildIndex, scene.name, scene.path);
				};
				UnityDependency.sceneCount = () => SceneManager.sceneCount;
				UnityDependency.GetSceneAt = (index) => SceneManager.GetSceneAt(index);
				UnityDependency.ToJson = JsonUtility.ToJson;
			}
		}
	}
}
