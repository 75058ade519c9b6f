using System.Collections;
using System.Text;

using UnityEngine;

namespace data {
//================================================================
/**
 * StreamingAssets から読むデータ.
 */
public class StreamingData {
	public const string BAN_WORD_FILE = "banword.txt";

	private static StreamingData instance_;

	public string[] banWord_ = new string[0];	// 入力禁止語（1 行 1 語）.

	public static StreamingData GetInstance()
	{
		if(instance_ == null)
			instance_ = new StreamingData();
		return instance_;
	}

	//--------------------------------
	/**
	 * 禁止語の読み込み（コルーチン）.
	 */
	public IEnumerator LoadBanWordData()
	{
		WWW www = new WWW(System.IO.Path.Combine(Application.streamingAssetsPath, BAN_WORD_FILE));
		while(!www.isDone)
			yield return null;
		string text = Encoding.UTF8.GetString(www.bytes);
		banWord_ = text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
	}
} // StreamingData
} // data
