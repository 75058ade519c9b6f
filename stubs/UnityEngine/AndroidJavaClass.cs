// Stand-in for the Unity engine's AndroidJavaClass, answering as a device without the game's Java plugins: CallStatic does nothing, CallStatic<T> returns default(T).
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className) { }

		public void CallStatic(string methodName, params object[] args) { }

		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
	}
}
