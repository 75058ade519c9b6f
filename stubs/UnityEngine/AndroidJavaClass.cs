// Stand-in for the Unity engine's AndroidJavaClass, as on a device without the game's Java plugins: a call that
// only hands something to Java (CallStatic) goes nowhere; a call whose answer the game waits for (CallStatic<T>)
// fails as Unity's JNI bridge fails, with an AndroidJavaException.
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		readonly string className_;

		public AndroidJavaClass(string className) { className_ = className; }

		public void CallStatic(string methodName, params object[] args) { }

		public T CallStatic<T>(string methodName, params object[] args)
		{
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className_);
		}
	}

	public sealed class AndroidJavaException : System.Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}
}
