/*
 * Sample callbacks subclass whose only override returns an empty user id.
 */
using UnityEngine;

namespace TapjoyUnity {
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		public override string GetFyberUserId()
		{
			return string.Empty;
		}
	}
}
