// Stand-in for the Unity engine's WWW: an HTTP GET (System.Net.Http), or a file read for file:// URLs and paths.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client_ = new HttpClient();
		readonly Task<byte[]> load_;

		public WWW(string url)
		{
			if (url.StartsWith("http://") || url.StartsWith("https://")) load_ = client_.GetByteArrayAsync(url);
			else load_ = Task.Run(() => File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url));
		}

		public bool isDone { get { return load_.IsCompleted; } }

		// Empty when the load failed, as in Unity.
		public byte[] bytes
		{
			get {
				try { return load_.Result; }
				catch (AggregateException) { return new byte[0]; }
			}
		}
	}
}
