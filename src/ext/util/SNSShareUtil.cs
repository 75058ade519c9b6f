/*
 * Shares text, a link and optionally a screenshot through SocialConnector. Both entry points
 * localize the text and turn a null link into an empty string before calling the private Share,
 * which runs a coroutine on a throwaway GameObject. For screenshots, FormManager captures the game
 * view first, and its callback builds the image path that the coroutine polls until the file
 * appears on disk.
 */
using System;
using System.Collections;
using System.IO;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using com.welmelia.pocketyb_thai;
using bririlin.unity.form;
using form;
using surface;
using UnityEngine;

namespace ext.util {
	public static class SNSShareUtil {
		public delegate void OnCaptureCompleted();

		public static void ShareText(string text, string url) {
			// Text from Language.LT may contain "<br>" markers; they become real newlines in the
			// shared text.
			text = (!string.IsNullOrEmpty(text)) ? Language.LT(text, string.Empty).Replace("<br>", "\n") : string.Empty;
			url = (!string.IsNullOrEmpty(url)) ? url : string.Empty;
			Share(text, url);
		}

		public static void ShareScreenshot(string text, string url, OnCaptureCompleted method = null) {
			text = (!string.IsNullOrEmpty(text)) ? Language.LT(text, string.Empty).Replace("<br>", "\n") : string.Empty;
			url = (!string.IsNullOrEmpty(url)) ? url : string.Empty;
			BririlinPlugin.DeleteTmpCaptureDirectory();

			FormManager.GetInstance().Capture(GameView.GetInstance(), GetCaptureTables(), (files) => {
				// The callback runs even when the capture produced no file, so callers are
				// notified in both cases.
				if(method != null) {
					method();
				}
				if(files == null || files.Length == 0) {
					return;
				}
				string file = files[0];
				string textureUrl = file;
				string rootPath = Application.persistentDataPath;
				// The root is the part of persistentDataPath before "/Android"; the path must
				// contain it, or IndexOf gives -1 and Substring throws.
				rootPath = rootPath.Substring(0, rootPath.IndexOf("/Android"));
				rootPath += "/welmelia/";
				textureUrl = rootPath + file;
				Log.Println("[SNSShareUtil.ShareScreenshot] textureUrl = " + textureUrl);
				Share(text, url, textureUrl);
			}, false, true);
		}

		private static void Share(string text, string url, string textureUrl = null) {
			GameObject obj = new GameObject("SNSShare");
			obj.AddComponent<ShareBehaviour>().StartCoroutine(Share(obj, text, url, textureUrl));
		}
		
		/// <summary>
		/// With no image nothing yields, so the share and the Destroy both run inside
		/// StartCoroutine itself. Otherwise it waits frame by frame until the file exists, plus one
		/// more frame, before sharing.
		/// </summary>
		private static IEnumerator Share(GameObject obj, string text, string url, string textureUrl = null) {
			if(textureUrl != null) {
				do{
					yield return new WaitForEndOfFrame();
				} while(!File.Exists(textureUrl));
				yield return new WaitForEndOfFrame();
			}
			SocialConnector.Share(text, url, textureUrl);
			UnityEngine.Object.Destroy(obj);
		}

		private class ShareBehaviour : MonoBehaviour {
			
		}

		private static string[] GetCaptureTables() {
			bririlin.unity.ui.Canvas c = bririlin.unity.ui.Canvas.GetInstance();
			int width = c.GetWidth();
			int height = c.GetHeight();
			// A 1280x720 canvas gives the single entry "1280:720,_share_screenshot".
			return new string[] { width + ":" + height + ",_share_screenshot" };
		}
	}
}
