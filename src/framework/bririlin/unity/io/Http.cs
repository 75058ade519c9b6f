using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace bririlin.unity.io
{
	// HTTP requests of the game. The callers' worker threads wait for the answer while the request
	// runs on the thread pool; the frame loop never calls it. The last failure is kept for the error screens:
	// its code (-1 when no answer came, the HTTP status, or the server's own code), text and url.
	public static class Http
	{
		public const int TIMEOUT_SEC = 30;

		static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(TIMEOUT_SEC) };
		static readonly object lock_ = new object();
		static int errorCode_;
		static string errorText_;
		static string errorUrl_;

		// GET, or POST of send; split sends the body in chunks.
		public static byte[] Connect(string url, byte[] send, bool split)
		{
			// The query goes out as it was signed (Uri would turn %7E back into ~).
			HttpRequestMessage req = new HttpRequestMessage(send == null ? HttpMethod.Get : HttpMethod.Post, new Uri(url, new UriCreationOptions { DangerousDisablePathAndQueryCanonicalization = true }));
			if (send != null) {
				req.Content = new ByteArrayContent(send);
				req.Headers.TransferEncodingChunked = split;
			}
			try {
				using (HttpResponseMessage res = client_.SendAsync(req).GetAwaiter().GetResult()) {
					byte[] body = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!res.IsSuccessStatusCode) throw SetError((int)res.StatusCode, (int)res.StatusCode + " " + res.ReasonPhrase, url);
					return body;
				}
			} catch (HttpRequestException e) {
				throw SetError(-1, e.Message, url);
			} catch (TaskCanceledException) {
				throw SetError(-1, "timeout", url);
			}
		}

		// Records a failure of a request to url and gives the exception to throw.
		internal static IOException SetError(int code, string text, string url)
		{
			lock (lock_) {
				errorCode_ = code;
				errorText_ = text;
				errorUrl_ = url;
			}
			return new IOException(url + ": " + code + " " + text);
		}

		public static int GetErrorCode() { return errorCode_; }

		public static string GetErrorText() { return errorText_; }

		public static string GetErrorUrl() { return errorUrl_; }

		public static int PopErrorCode()
		{
			lock (lock_) {
				int code = errorCode_;
				errorCode_ = 0;
				return code;
			}
		}

		public static string PopErrorText()
		{
			lock (lock_) {
				string text = errorText_;
				errorText_ = null;
				return text;
			}
		}
	}
}
