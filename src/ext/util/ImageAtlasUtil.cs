/*
 * Keeps atlas layout hints in static state. Load parses a saved byte block into Hint objects and
 * the recorded load order. SetHint then has ImageAtlasManager create one square atlas per hint and
 * gives each atlas its hint text, while Check and GetImgList match incoming images to hints by
 * name. Save works the other way: it reads each existing atlas's current hint string from
 * ImageAtlasManager, not from hints_, and then writes loadList_. Because hints_ and loadList_ are
 * shared by all methods, Load must run first for the others to see any data.
 */
using bririlin.unity.ui;
using System;
using System.Collections.Generic;
using bririlin.unity.util;
using bririlin.common.cfg;
using java.io;
using UnityEngine;

namespace ext.util {
	
	/// <summary>
	/// ImageAtlasのヒント情報を作成します。
	/// </summary>
	public class ImageAtlasUtil {
		
		/// <summary>
		/// ImageAtlasのヒントを保持します。
		/// </summary>
		public static List<Hint> hints_ = new List<Hint>();
		
		/// <summary>
		/// ロード順を記録します。
		/// </summary>
		public static List<int[]> loadList_ = new List<int[]>();
		
		/// <summary>
		/// ヒントと一致するか確認します。
		/// </summary>
		/// <returns>一致する場合</returns>
		/// <param name="size">size画像</param>
		/// <param name="imgs">確認する画像</param>
		public static bool Check(int size, Image[] imgs){
			// Only hints whose heightPointList_ count, which is also the atlas side length, equals
			// size are tried. The first fully matched hint wins, and an empty hints_ gives false.
			foreach(Hint hint in hints_){
				if(hint.heightPointList_.Count != size){continue;}
				if(!Check(hint, imgs)){continue;}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// ヒントと一致するかを確認します。
		/// </summary>
		/// <returns><c>true</c>, if check was checked, <c>false</c> otherwise.</returns>
		/// <param name="hint">Hint.</param>
		/// <param name="imgs">Images.</param>
		private static bool Check(Hint hint, Image[] imgs){
			int match = 0;
			List<string> imgCount = new List<string>();
			// Every ImageInfo in the hint needs at least one matching image, but imgs may hold
			// extra images that no entry lists.
			foreach(Hint.ImageInfo img in hint.imgInfoList_){
				bool notHit = false;
				foreach(Image img2 in imgs){
					if(img.Check(img2, imgCount)){
						notHit = true;
						break;
					}
				}
				// One unmatched entry rejects the hint at once, so a hint with no ImageInfo
				// entries matches any image set.
				if(!notHit){
					return false;
				}
				match++;
			}
			return hint.imgInfoList_.Count == match;
		}
		
		/// <summary>
		/// ヒントを設定しImageAtlas情報を作成します。
		/// </summary>
		/// <returns><c>true</c>, if hint was set, <c>false</c> otherwise.</returns>
		public static bool SetHint(){
			ImageAtlasManager instance = ImageAtlasManager.GetInstance();
			foreach(Hint hint in hints_){
				// Width and height both come from imgSize, so a hint with three height lines
				// yields a 3 by 3 atlas at its saved index.
				instance.CreateImageAtlas(hint.atlasIndex_, hint.imgSize, hint.imgSize, Image.Format.ARGB32, Image.Filter.Default);
				instance.GetAtlas(hint.atlasIndex_).SetHint(hint.text_);
			}
			// Gives false when Load failed or found no hints, since then no atlas was created.
			return 0 < hints_.Count;
		}
		
		/// <summary>
		/// ヒント情報との一致を確認し、画像リストを作成します。
		/// </summary>
		/// <returns>画像リスト</returns>
		/// <param name="imgs">検索する画像郡</param>
		public static List<object[]> GetImgList(Image[] imgs){
			List<object[]> list = new List<object[]>();
			foreach(Image img in imgs){
				if(img == null){continue;}
				// Images named by no hint get -1, and a name listed in several hints resolves to
				// the first hint in hints_ order.
				int atlasIndex = GetAtlasIndex(img.GetName());
				list.Add(new object[]{img, atlasIndex});
			}
			return list;
		}
		
		/// <summary>
		/// 画像名からヒントに登録済みな画像を探します。
		/// </summary>
		/// <returns>一番最初にヒットしたAtlasのindex</returns>
		/// <param name="name">Name.</param>
		private static int GetAtlasIndex(string name){
			foreach(Hint hint in hints_){
				foreach(Hint.ImageInfo info in hint.imgInfoList_){
					if(info.name_.Equals(name)){
						return hint.atlasIndex_;
					}
				}
			}
			return -1;
		}
		
		/// <summary>
		/// ヒント情報をbyteに変換します。
		/// </summary>
		/// <returns>Hintを書き込んだbyte</returns>
		public static byte[] Save(){
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			ImageAtlasManager mr = ImageAtlasManager.GetInstance();
			List<object[]> list = new List<object[]>();
			// Null atlas slots are skipped, but each written entry keeps its real index, so gaps
			// survive a Save and Load round trip.
			for(int i = 0; i < mr.GetAtlasCount(); i++){
				ImageAtlas imgAtlas = mr.GetAtlas(i);
				if(imgAtlas == null){continue;}
				list.Add(new object[]{i, imgAtlas.GetHint()});
			}
			// Layout: an int count of (int index, string hint) pairs, then an int count of (int,
			// int) load-order pairs, which Load reads back in the same order.
			StreamUtil.WriteInt(stream, list.Count);
			foreach(object[] array in list){
				StreamUtil.WriteInt(stream, (int) array[0]);
				StreamUtil.WriteString(stream, (string) array[1]);
			}
			StreamUtil.WriteInt(stream, loadList_.Count);
			foreach(int[] array in loadList_){
				StreamUtil.WriteInt(stream, array[0]);
				StreamUtil.WriteInt(stream, array[1]);
			}
			return stream.ToByteArray();
		}
		
		/// <summary>
		/// dat情報を読み込み、ヒントデータを作成します。
		/// </summary>
		/// <returns>正常に動作完了が成されたか</returns>
		/// <param name="dat">ヒントのデータ</param>
		/// <param name="list">現在のロード順</param>
		public static bool Load(byte[] dat, int[][] list){
			// Both lists are reset before reading, so a null or empty dat leaves no stale hints
			// from an earlier load.
			loadList_  = new List<int[]>();
			hints_ = new List<Hint>();
			if(dat == null || dat.Length <= 0){
				return false;
			}
			try{
				ByteArrayInputStream stream = new ByteArrayInputStream(dat);
				int size = StreamUtil.ReadInt(stream);
				for(int i = 0; i < size; i++){
					hints_.Add(new Hint(StreamUtil.ReadInt(stream), StreamUtil.ReadString(stream)));
				}
				size = StreamUtil.ReadInt(stream);
				for(int i = 0; i < size; i++){
					int size2 = StreamUtil.ReadInt(stream);
					int index = StreamUtil.ReadInt(stream);
					loadList_.Add(new int[]{size2, index});
				}
			}catch(Exception e){
				if(Config.DEBUG){
					Debug.LogException(e);
					Log.Info("ImageAtlasのヒントの読込に失敗しました", null);
				}
				// Any read or parse failure, including malformed hint text thrown inside the Hint
				// constructor, discards everything read so far, so no half-built hint list
				// remains.
				loadList_  = new List<int[]>();
				hints_ = new List<Hint>();
				return false;
			}
			try{
				// The saved load order must equal list entry by entry. On a mismatch the result is
				// false, but hints_ keeps the loaded hints.
				if(list.Length != loadList_.Count)return false;
				for(int i = 0; i < list.Length; i++){
					if(list[i][0] != loadList_[i][0])return false;
					if(list[i][1] != loadList_[i][1])return false;
				}
			}finally{
				// The finally block runs on both outcomes, so loadList_ always ends as a copy of
				// the current order for the next Save.
				loadList_  = new List<int[]>();
				foreach(int[] array in list){
					loadList_.Add (new int[]{array[0], array[1]});
				}
			}
			return true;
		}
		
		/// <summary>
		/// 画像の情報からヒント情報を保管する
		/// </summary>
		public class Hint{
			
			/// <summary>
			/// Hint情報を保持します
			/// </summary>
			public string text_;
			
			/// <summary>
			/// Atlasの番号
			/// </summary>
			public int atlasIndex_;
			
			/// <summary>
			/// 行列の座標と高さ情報
			/// </summary>
			public List<int[]> heightPointList_;
			
			/// <summary>
			/// 画像の名前と画像内の座標
			/// </summary>
			public List<ImageInfo> imgInfoList_;
			
			/// <summary>
			/// 入力データからHint情報を取得します。
			/// </summary>
			/// <param name="index">Index.</param>
			/// <param name="text">Text.</param>
			public Hint(int index, string text){
				text_ = text;
				atlasIndex_ = index;
				// The text is newline separated: a count, that many "a,b" integer lines, a second
				// count, then that many image lines parsed by ImageInfo.
				StringArrayStream stream = new StringArrayStream(text, "\n");
				int len = stream.GetInt();
				heightPointList_ = new List<int[]>();
				for(int i = 0; i < len; i++){
					string[] str = StringUtil.Split(stream.GetString(), ",");
					heightPointList_.Add(new int[]{int.Parse(str[0]), int.Parse(str[1])});
				}
				len = stream.GetInt();
				imgInfoList_ = new List<ImageInfo>();
				for(int i = 0; i < len; i++){
					imgInfoList_.Add(new ImageInfo(stream.GetString()));
				}
			}
			
			/// <summary>
			/// 画像のサイズ。横幅と縦幅は一緒仕様(正方行列のみ対応)
			/// </summary>
			/// <value>The size of the image.</value>
			public int imgSize{
				get{
					// The side length is the number of height lines, not a size stored in the
					// text.
					return heightPointList_.Count;
				}
			}
			
			/// <summary>
			/// 画像情報
			/// </summary>
			public class ImageInfo{
				
				/// <summary>
				/// 画像名
				/// </summary>
				public string name_;
				
				/// <summary>
				/// x座標
				/// </summary>
				public int x_;
				
				/// <summary>
				/// y座標
				/// </summary>
				public int y_;
				
				/// <summary>
				/// 横幅
				/// </summary>
				public int w_;
				
				/// <summary>
				/// 縦幅
				/// </summary>
				public int h_;
				
				/// <summary>
				/// テキストデータから文字列を変形し画像情報に保管します為
				/// </summary>
				/// <param name="text">テキストデータ</param>
				public ImageInfo(string text){
					// Expects one comma-separated line in the order name, x, y, width, height.
					StringArrayStream stream = new StringArrayStream(text, ",");
					name_ = stream.GetString();
					x_ = stream.GetInt();
					y_ = stream.GetInt();
					w_ = stream.GetInt();
					h_ = stream.GetInt();
				}
				
				/// <summary>
				/// Imageのが対象と合致するか確認します
				/// </summary>
				/// <returns><c>true</c>, if was checked, <c>false</c> otherwise.</returns>
				/// <param name="img">チェックする画像</param>
				/// <param name="imgCount">一致した画像名の記録先</param>
				public bool Check(Image img, List<string> imgCount){
					if(img == null){return false;}
					string name = img.GetName();
					// Empty names never match, even when name_ is empty too.
					if(0 < name.Length && name.Equals(name_)){
						imgCount.Add(name);
						// A name match with a different width or height logs both sizes and fails,
						// so the caller goes on to other images with the same name.
						if(img.GetWidth() != w_ || img.GetHeight () != h_){
							Log.Info("org " + name + " : " + img.GetWidth() + "," + img.GetHeight(), null);
							Log.Info("atl " + name_ + " : " + w_ + "," + h_, null);
							return false;
						}
						return true;
					}
					// An empty image name also gets a warning not to clear image names when
					// loading.
					if(name.Length <= 0){
						Log.Info("画像読込時に画像名を消さないでください", null);
					}
					return false;
				}
			}
		}
	}
}
