/*
 * Loads a list of resources through ThreadPool, then packs their images into square texture
 * atlases and returns the serialized atlas data. All state is static: Init sets the resource list
 * and the get/set callbacks, the optional Regist calls choose how sound and image resources load,
 * and Load must come last. Load reloads every resource and excludes from the atlases any image
 * whose name appears more than once. It then reuses saved placement hints when it can and
 * otherwise packs the images itself, reporting progress through the caller's counters.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace ext.util
{
	public class ThreadLoadResource
	{
		public delegate ResourceManager GetResourceManager(int rsId);
		public delegate void SetResourceManager(int rsId, ResourceManager res);
		public delegate void LoadSound(ResourceManager res);
		public delegate void LoadImage(int rsId, ResourceManager res);

		/// <summary>
		/// Each entry is {rsId, atlasSize}; a negative size loads the resource without atlasing it.
		/// Init rounds sizes up in place, which changes the caller's arrays.
		/// </summary>
		private static int[][] loadList_; // { rsId, atlasSize }
		private static GetResourceManager getRes_;
		private static SetResourceManager setRes_;
		private static LoadSound loadSound_;
		private static int rsSndId_;
		private static LoadImage loadImg_;
		/// <summary>
		/// Non-null only during the placement step, and only when at least one image is to be
		/// placed; set back to null before Load returns.
		/// </summary>
		public static int[] LOAD_ATLAS_COLOR;

		private ThreadLoadResource(){ }

		/// <summary>
		/// 必須初期化
		/// </summary>
		/// <param name='list'>
		/// { rsId, atlasSize }
		/// </param>
		/// <param name='get'>
		/// 未設定の場合 [ Load ] の前に [ RegistGetFunc ]
		/// </param>
		/// <param name='set'>
		/// 未設定の場合 [ Load ] の前に [ RegistSetFunc ]
		/// </param>
		/// <exception cref="System.Exception">
		/// Exception.
		/// </exception>
		public static void Init(int[][] list, GetResourceManager get = null, SetResourceManager set = null)
		{
			loadList_ = list;
			getRes_ = get;
			setRes_ = set;
			// Registrations from an earlier Init are cleared, so RegistLoadSound and
			// RegistLoadImage must be called after Init.
			rsSndId_ = -1;
			loadSound_ = null;
			loadImg_ = null;
			foreach(int[] res in loadList_){
				if(res[1] < 0){
					continue;
				}
				// Sizes below 256 are rejected; larger ones are rounded up to a power of two, so
				// 300 becomes 512.
				if(res[1] < 256){
					Log.Info("アトラスサイズは256以上に設定してください");
					throw new Exception();
				}
				int adjustedSize = AdjustImgSize(res[1]);
				if(adjustedSize != res[1]){
					Log.Info("rsId " + res[0] + " のアトラスサイズ調整 " + res[1] + " → " + adjustedSize);
					res[1] = adjustedSize;
				}
			}

			foreach(int[] a in list){
				foreach(int[] b in list){
					// The reference comparison skips the entry itself, so only two distinct
					// entries with the same rsId throw.
					if(a == b){
						continue;
					}
					if(a[0] == b[0]){
						throw new Exception("リストの中に同じリソースIDがあります");
					}
				}
			}
		}

		public static void RegistGetFunc(GetResourceManager get){
			getRes_ = get;
		}

		public static void RegistSetFunc(SetResourceManager set){
			setRes_ = set;
		}

		public static void RegistLoadSound(int rsId, LoadSound sound){
			rsSndId_ = rsId;
			loadSound_ = sound;
		}

		public static void RegistLoadImage(LoadImage img){
			loadImg_ = img;
		}

		public static byte[] Load(byte[] atlasDat, ref int loadCnt, ref int loadMax)
		{
			if(loadList_ == null || getRes_ == null || setRes_ == null){
				throw new Exception("必須情報が設定されていません");
			}
			// Init
			ThreadPool.SetThreadMin();
			// 0.load all
			foreach(int[] res in loadList_){
				ThreadPool.QueueThread(LoadResource, res[0]);
			}
			// Blocks until all queued loads finish, advancing loadCnt by one per resource.
			LoadWait(ref loadCnt, loadList_.Length);

			// 1.check image name
			List<object[]> imgNameList = new List<object[]>();
			foreach(int[] res in loadList_){
				if(res[1] < 0){
					continue;
				}
				ResourceManager rs = getRes_(res[0]);
				foreach(Image img in rs.img){
					if(img == null){
						continue;
					}
					bool ok = true;
					foreach(object[] ele in imgNameList){
						String name = (String) ele[0];
						List<int> idList = (List<int>)ele[1];
						// When a name was already seen, the current rsId is added to the earlier
						// entry, so a name found twice ends up with a list of at least two ids.
						if(name.Equals(img.GetName())){
							idList.Add(res[0]);
							Log.Info("rsId : " + res[0] + " " + img.GetName() + " は画像名が重複してるためアトラス化しません");
						}
					}
					if(ok){
						List<int> idList = new List<int>();
						idList.Add(res[0]);
						imgNameList.Add(new object[]{img.GetName(), idList});
					}
				}
			}

			// 2.check image atlas
			List<String> nameAtlasNg = new List<String>();
			foreach(object[] name_ids in imgNameList){
				String name = (String)name_ids[0];
				List<int> idList = (List<int>)name_ids[1];
				if(1<idList.Count){
					nameAtlasNg.Add(name);
				}
			}
			bool lastHintMode = false;
			// Hint mode is used only when the saved atlas data loads and every atlased resource's
			// images, minus duplicate names, pass Check against that resource's atlas size.
			if(ImageAtlasUtil.Load(atlasDat, loadList_)
					){
				bool canUseHintModeImg = true;
				for(int i=0; i<loadList_.Length; i++){
					int rsId = loadList_[i][0];
					int atlasSize = loadList_[i][1];
					if(atlasSize < 0){
						continue;
					}
					ResourceManager rs = getRes_(rsId);
					List<Image> checkHintImg = new List<Image>();
					foreach(Image img in rs.img){
						if(img == null || nameAtlasNg.Contains(img.GetName())){
							continue;
						}
						checkHintImg.Add(img);
					}
					if(!ImageAtlasUtil.Check(atlasSize, checkHintImg.ToArray())){
						canUseHintModeImg = false;
						break;
					}
				}
				if(canUseHintModeImg){
					Log.Info("[ use hint mode ]");
					lastHintMode = true;
					ImageAtlasUtil.SetHint();
				}
			}

			// 3.length
			int maxCnt = 0;
			for(int i=0; i<loadList_.Length; i++){
				int rsId = loadList_[i][0];
				int atlasSize = loadList_[i][1];
				if(atlasSize < 0){
					continue;
				}
				ResourceManager rs = getRes_(rsId);
				foreach(Image img in rs.img){
					if(img == null){
						continue;
					}
					if(nameAtlasNg.Contains(img.GetName())){
						continue;
					}
					// Images must be strictly smaller than the atlas on both sides, so a 512x100
					// image in a 512 atlas is skipped. This filter matches the packing filter in
					// step 4.
					if(atlasSize <= img.GetWidth()){
						continue;
					}
					if(atlasSize <= img.GetHeight()){
						continue;
					}
					maxCnt ++;
				}
			}

			// The caller's counters are swapped for atlas progress (0 of maxCnt) and restored
			// before returning.
			int settedLoadMax = loadMax;
			int settedLoadCnt = loadCnt;
			if(0<maxCnt){
				loadMax = maxCnt;
				loadCnt = 0;
				LOAD_ATLAS_COLOR = new int[]{0x80, 0xFF, 0x80 };
			}
			// 4.atlas set
			int atlasId = 0;
			ImageAtlasManager iam = ImageAtlasManager.GetInstance();
			for(int i=0; i<loadList_.Length; i++){
				int rsId = loadList_[i][0];
				int atlasSize = loadList_[i][1];
				if(atlasSize < 0){
					continue;
				}
				ResourceManager rs = getRes_(rsId);
				if(lastHintMode){
					// Hint mode applies the saved atlas ids through queued SetImageAtlas calls
					// instead of packing.
					List<object[]> ary = ImageAtlasUtil.GetImgList(rs.img);
					ThreadPool.SetThreadMax();
					foreach(object[] arg in ary){
						ThreadPool.QueueThread(SetImageAtlas, arg);
					}
					LoadWait(ref loadCnt, ary.Count);
				} else {
					// Each resource opens a fresh atlas at the current id, and the id advances
					// after each resource, so two resources never share an atlas.
					iam.CreateImageAtlas(atlasId, atlasSize, atlasSize, Image.Format.ARGB32, Image.Filter.Default); // 強制的に+1用に生成
					List<Image> sortImgs = new List<Image>();
					foreach(Image img in rs.img){
						if(img == null){
							continue;
						}
						if(nameAtlasNg.Contains(img.GetName())){
							continue;
						}
						if(atlasSize <= img.GetWidth()){
							continue;
						}
						if(atlasSize <= img.GetHeight()){
							continue;
						}
						sortImgs.Add(img);
					}
					Lib.Sort(true, sortImgs, delegate(object o) {Image img=(Image)o; return img.GetWidth() * img.GetHeight();});
					for(int j=0; j<sortImgs.Count; j++){
						Image img = sortImgs[j];
						while(true){
							// Over means the image did not fit, so a new atlas is created with the
							// next id and the image is tried again there.
							if(img.SetImageAtlasId(atlasId) != Image.Result.Over){
								break;
							}
							atlasId ++;
							iam.CreateImageAtlas(atlasId, atlasSize, atlasSize, Image.Format.ARGB32, Image.Filter.Default);
						}
						loadCnt++;
					}
				}
				atlasId ++;
			}
			LOAD_ATLAS_COLOR = null;
			loadMax = settedLoadMax;
			loadCnt = settedLoadCnt;
			return ImageAtlasUtil.Save();
		}

		/// <summary>
		/// Polls the pool's pending work count and adds each drop to count for live progress. At
		/// the end it sets count to its start value plus max, so the final value is exact whatever
		/// was observed.
		/// </summary>
		private static void LoadWait(ref int count, int max)
		{
			int setCnt = count;
			int befCnt = ThreadPool.GetWorkCount();
			while(ThreadPool.IsWork()){
				int workCnt = ThreadPool.GetWorkCount();
				int progress = befCnt - workCnt;
				if(0 < progress){
					befCnt -= progress;
					count += progress;
				}
			}
			count = setCnt + max;
		}

		private static void SetImageAtlas(object state)
		{
			object[] obj = (object[]) state;
			Image img = (Image)obj[0];
			int atlasId = (int)obj[1];
			img.SetImageAtlasId(atlasId);
		}

		/// <summary>
		/// awake.load and set 
		/// </summary>
		/// <param name='state'>
		/// rsId.int
		/// </param>
		private static void LoadResource(object state)
		{
			int rsId = (int) state;
			// Any earlier instance for this rsId is disposed before its replacement is created.
			ResourceManager old = getRes_(rsId);
			if(old != null){
				old.Dispose();
			}
			ResourceManager res = new ResourceManager(null,null,null,null,null,null,null);
			// The registered sound id takes priority over the image loader; with neither, the
			// resource is read through RecordStore.ReadRecord(1, rsId).
			if(rsId == rsSndId_){
				loadSound_(res);
			} else if(loadImg_ != null){
				loadImg_(rsId, res);
			} else {
				res.Load(RecordStore.ReadRecord(1, rsId), 3);
			}
			setRes_(rsId, res);
		}

		// o>=1 : 2^n
		// o==1 : 1
		//o<=0  : 0
		// 入力値以上の直近の2^nを返す
		private static int AdjustImgSize(int size)
		{
			// Example: 256 returns at n=8 because 2^8 equals it; 300 finds 256 <= 300 < 512 at n=8
			// and returns 512.
			if(size <= 0){
				return 0;
			}
			if(size == 1){
				return 1;
			}
			int n = 1;
			while(true){
				int d = pow(2, n);
				if(d == size){
					return d;
				}
				int d1 = d * 2;
				if(d <= size && size < d1){
					return d1;
				}
				n ++;
			}
		}
		private static int pow(int x, int y)
		{
			// For pow(2, 3) the result starts at 2 and is doubled twice to reach 8; y <= 0 gives
			// 1.
			int result = 1;
			if(0<y){
				result = x;
			}
			for(int i = 1; i < y; i++){
				result *= x;
			}
			return result;
		}
	}
}
