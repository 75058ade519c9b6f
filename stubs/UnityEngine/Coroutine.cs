// Stand-in for the Unity engine's coroutines: each is advanced once a frame by MonoBehaviour.StepCoroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
		internal readonly MonoBehaviour owner_;
		object wait_;
		int frames_;
		int frame_ = -1;

		internal Coroutine(IEnumerator routine, MonoBehaviour owner) { stack_.Push(routine); owner_ = owner; }

		// Runs to the next yield unless still waiting or already run this frame; false once the routine has ended.
		internal bool Step()
		{
			if (frame_ == Time.frameCount) return true;
			frame_ = Time.frameCount;
			if (frames_ > 0 && --frames_ > 0) return true;
			Coroutine c = wait_ as Coroutine;
			if (c != null && c.stack_.Count > 0) return true;
			WWW w = wait_ as WWW;
			if (w != null && !w.isDone) return true;
			wait_ = null;
			try {
				while (stack_.Count > 0) {
					IEnumerator e = stack_.Peek();
					if (!e.MoveNext()) { stack_.Pop(); continue; }
					IEnumerator nested = e.Current as IEnumerator;
					if (nested != null) { stack_.Push(nested); continue; }
					WaitForSeconds s = e.Current as WaitForSeconds;
					if (s != null) frames_ = Math.Max(1, (int)Math.Ceiling(s.seconds_ / Time.deltaTime - 0.001f));
					wait_ = e.Current;
					return true;
				}
			}
			catch (Exception e) { stack_.Clear(); Debug.LogException(e); }
			return false;
		}
	}

	// Waits as many frames of Time.deltaTime as the seconds need.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds_;

		public WaitForSeconds(float seconds) { seconds_ = seconds; }
	}

	// Resumes at the next step of the coroutines.
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
