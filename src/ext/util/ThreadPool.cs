/*
 * Runs callbacks on the runtime thread pool while keeping a shared list of pending work and
 * collecting exceptions the callbacks throw. QueueThread adds each callback/state pair to the list
 * before queuing it. CallBack runs the pair, records any exception, then removes the pair. IsWork
 * reports whether work remains and, once the list is empty, rethrows the first recorded exception.
 */
using System.Threading;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.common.cfg;

namespace ext.util
{
	/// <summary>
	/// Exceptionを返却する仕様でない為
	/// 例外処理はCallback内で実施
	/// 後でQueueThreadの仕様を変更したい時にAPI保持
	/// </summary>
	public static class ThreadPool
	{
		private static int threadMax_;
		private static System.Collections.Generic.List<object> list_;
		private static System.Collections.Generic.List<System.Exception> exception_;
		private static object queueLock_;

		static ThreadPool() {
			threadMax_ = 0;
			list_ = new System.Collections.Generic.List<object>();
			exception_ = new System.Collections.Generic.List<System.Exception>();
			queueLock_ = new object();

			SetThreadMin();
		}

		public static void SetThreadMax()
		{
			if(threadMax_ == 0) {
				int processorCount = 1;
				IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(delegate() {
					processorCount = UnityEngine.SystemInfo.processorCount;
					Log.Println("processorCount = " + processorCount);
					if(Config.DEBUG) BririlinPlugin.ShowToast("processorCount = " + processorCount, 0);
				}), true);
				// processorCount stays 1 unless the delegate has run by this point; a nonzero
				// value is cached for later calls.
				threadMax_ = processorCount;
			}
			SetThreadCount(threadMax_);
		}

		public static void SetThreadMin()
		{
			SetThreadCount(1);
		}

		private static void SetThreadCount(int count)
		{
			int w, t;
			// Only the worker maximum changes; the completion-port maximum is passed back
			// unchanged.
			System.Threading.ThreadPool.GetMaxThreads(out w, out t);
			System.Threading.ThreadPool.SetMaxThreads(count, t);
		}

		public static int GetWorkCount()
		{
			return list_.Count;
		}

		public static bool IsWork()
		{
			if(list_.Count == 0 && 0 < exception_.Count){
				System.Exception e;
				lock(queueLock_){
					e = exception_[0];
					exception_.Clear();
				}
				// With two failed callbacks, only the first is thrown and the second is discarded.
				throw e;
			}
			return 0 < list_.Count;
		}

		public static bool QueueThread(WaitCallback callback, object state = null)
		{
			object[] obj;
			lock(queueLock_){
				obj = new object[] {callback, state};
				list_.Add(obj);
				// The queued state is the same array as the list entry, so CallBack's Remove
				// matches it by reference.
				return System.Threading.ThreadPool.QueueUserWorkItem(CallBack, obj);
			}
		}

		private static void CallBack(object state)
		{
			object[] obj = (object[])state;
			WaitCallback callback = (WaitCallback) obj[0];
			object obj2 = obj[1];
			try {
				callback(obj2);
			} catch(System.Exception e){
				lock(queueLock_){
					exception_.Add(e);
				}
				Log.Info(e);
			}
			lock(queueLock_){
				list_.Remove(state);
			}
		}
	}
}
