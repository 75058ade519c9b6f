// Stand-in for the Unity engine: scene objects, components and the behaviours the Player drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed_;

		public string name { get; set; }

		public static void Destroy(Object obj) { if (!IsNull(obj)) obj.DoDestroy(); }

		internal virtual void DoDestroy() { destroyed_ = true; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed_; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class GameObject : Object
	{
		static readonly List<GameObject> live_ = new List<GameObject>();
		internal static GameObject adding_;
		internal readonly List<Component> components_ = new List<Component>();

		public GameObject(string name) { this.name = name; live_.Add(this); }

		public static GameObject Find(string name) { return live_.Find(o => o.name == name); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Like the engine: the component is made with its parameterless constructor (gameObject already set), then Awake and OnEnable run.
		public Component AddComponent(Type type)
		{
			Component c;
			adding_ = this;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			finally { adding_ = null; }
			c.name = name;
			components_.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				MonoBehaviour.live_.Add(b);
				b.CallMessage("Awake");
				b.CallMessage("OnEnable");
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)components_.Find(c => c is T); }

		internal override void DoDestroy()
		{
			base.DoDestroy();
			live_.Remove(this);
			foreach (Component c in components_.ToArray()) Destroy(c);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; private set; }

		public Component() { gameObject = GameObject.adding_; }

		internal override void DoDestroy()
		{
			base.DoDestroy();
			gameObject.components_.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> live_ = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines_ = new List<Coroutine>();
		bool started_;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(routine, this);
			if (c.Step()) routines_.Add(c);
			return c;
		}

		// Calls the Unity message `name` (a parameterless instance method, public or not, here or in a base class) if the class has one.
		// As in Unity, an exception it throws is logged and the player goes on.
		public void CallMessage(string name)
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				try { m.Invoke(this, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				return;
			}
		}

		internal override void DoDestroy()
		{
			base.DoDestroy();
			live_.Remove(this);
			CallMessage("OnDestroy");
		}

		// Player loop: Start before a behaviour's first Update, a message to every live enabled behaviour, the coroutines' step.
		public static void StartNew()
		{
			Application.mainThread_ = System.Threading.Thread.CurrentThread;
			foreach (MonoBehaviour b in live_.ToArray())
				if (!b.started_ && b.enabled && !b.destroyed_) { b.started_ = true; b.CallMessage("Start"); }
		}

		public static void SendToAll(string message)
		{
			Application.mainThread_ = System.Threading.Thread.CurrentThread;
			foreach (MonoBehaviour b in live_.ToArray())
				if (b.enabled && !b.destroyed_) b.CallMessage(message);
		}

		public static void StepCoroutines()
		{
			foreach (Coroutine c in routines_.ToArray())
				if (c.owner_.destroyed_ || !c.Step()) routines_.Remove(c);
		}
	}

	public sealed class Camera : Behaviour
	{
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
