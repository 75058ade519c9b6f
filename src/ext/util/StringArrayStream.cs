/*
 * Reads typed values one after another from a string cut into tokens, tab-separated by default. A
 * single cursor walks the token array, and every Get call consumes one or more tokens and moves it
 * forward, so reads must follow the exact order the data was written in. Arrays are
 * length-prefixed: a count token comes first, then the elements, and a negative count yields null.
 */
using System;
using bririlin.unity.util;
using bririlin.common.cfg;


namespace ext.util
{
	public class StringArrayStream
	{
		public const String DEF_SPLIT = "\t";
		
		private String[] stream_;
		/// <summary>
		/// Index of the next token to read; only the readers and the Init, SetStream and Close
		/// resets change it.
		/// </summary>
		private int pos_;
		
		public StringArrayStream(String str)
		{
			Init(str,DEF_SPLIT);
		}
		
		public StringArrayStream(String str, String split)
		{
			Init(str, split);
		}
		
		public StringArrayStream(String[] stream)
		{
			SetStream(stream);
		}
		
		public void SetStream(String[] ary)
		{
			stream_ = ary;
			pos_ = 0;
		}
		
		public void Init(String str, String split)
		{
			stream_ = StringUtil.Split(str, split, false, false, false);
			pos_ = 0;
		}
		
		public void Close()
		{
			stream_ = null;
			pos_ = 0;
		}
		/// <summary>
		/// True while unread tokens remain; false after Close because the array is null.
		/// </summary>
		public Boolean IsRead(){
			if(stream_ == null)return false;
			return pos_ < stream_.Length;
		}

		public int Lenght()
		{
			return stream_.Length;
		}
		
		public void Show()
		{
			if(!Config.DEBUG || stream_ == null)return;
			
			Lib.Log("size=" + stream_.Length + ":");
			for(int i=0; i<stream_.Length; i++)
			{
				Lib.Log(i + " [ " + stream_[i] + " ]");
			}
			Lib.Log();
		}

		public T Get<T>()
		{
			return (T) Get(typeof(T));
		}
		
		/// <summary>
		/// Maps each supported type to its reader; anything else throws, including float even
		/// though GetFloat exists. Int64 and long are the same type.
		/// </summary>
		public Object Get(Type type)
		{
			if(type == typeof(sbyte))				return GetByte();
			if(type == typeof(sbyte[]))				return GetByteArray();
			if(type == typeof(sbyte[][]))			return GetByteDoubleArray();
			if(type == typeof(short))				return GetShort();
			if(type == typeof(short[]))				return GetShortArray();
			if(type == typeof(short[][]))			return GetShortDoubleArray();
			if(type == typeof(int))				return GetInt();
			if(type == typeof(int[]))				return GetIntArray();
			if(type == typeof(int[][]))			return GetDoubleArray();
			if(type == typeof(int[][][]))			return GetIntTripleArray();
			if(type == typeof(Int64))				return GetLong();
			if(type == typeof(String))				return GetString();
			if(type == typeof(String[]))				return GetStringArray();
			throw new Exception("サポートされていない形式[ " + type + " ]");
		}
		
		public StringArrayStream GetStringArrayStream()
		{
			return GetStringArrayStream(DEF_SPLIT);
		}
		public StringArrayStream GetStringArrayStream(String split)
		{
			// Consumes one token and splits it again, so a nested record can use its own
			// separator.
			return new StringArrayStream(GetString(), split);
		}
		public String GetString()
		{
			return stream_[pos_++];
		}

		public sbyte GetByte()
		{
			// Parsed as an int and then cast, so out-of-range values wrap instead of failing.
			return (sbyte)java.lang.JInteger.ParseInt(stream_[pos_++].Trim());
		}

		public int GetInt()
		{
			return java.lang.JInteger.ParseInt(stream_[pos_++].Trim());
		}

		public short GetShort()
		{
			return java.lang.JShort.ParseShort(stream_[pos_++].Trim());
		}

		public long GetLong()
		{
			return java.lang.JLong.ParseLong(stream_[pos_++].Trim());
		}

		public float GetFloat()
		{
			return java.lang.JFloat.ParseFloat(stream_[pos_++].Trim());
		}

		public String[] GetSplit(String sep)
		{
			return StringUtil.Split(GetString(), sep, true);
		}

		public sbyte[] GetByteArray()
		{
			// Example: tokens "3","10","20","30" give {10,20,30}; "-1" gives null and reads
			// nothing more.
			int size = GetInt();
			if(size < 0)return null;
			sbyte[] arr = new sbyte[size];
			for(int i=0; i<arr.Length; i++)
			{
				arr[i] = GetByte();
			}
			return arr;
		}

		public sbyte[][] GetByteDoubleArray()
		{
			int size = GetInt();
			if(size < 0)return null;
			sbyte[][] arr = new sbyte[size][];
			for(int i=0; i<arr.Length; i++)
			{
				// Each row carries its own count, so rows may differ in length.
				arr[i] = new sbyte[GetInt()];
				for(int j=0; j<arr[i].Length; j++)
				{
					arr[i][j] = GetByte();
				}
			}
			return arr;
		}

		public int[] GetIntArray()
		{
			int size = GetInt();
			if(size < 0)return null;
			int[] arr = new int[size];
			for(int i=0; i<arr.Length; i++)
			{
				arr[i] = GetInt();
			}
			return arr;
		}

		public int[][] GetDoubleArray()
		{
			int size = GetInt();
			if(size < 0)return null;
			int[][] arr = new int[size][];
			for(int i=0; i<arr.Length; i++)
			{
				// Rows come from GetIntArray, so a row whose count is -1 becomes a null row.
				arr[i] = GetIntArray();
			}
			return arr;
		}
		
		public int[][][] GetIntTripleArray()
		{
			int[][][] arr = null;
			
			int size = GetInt();
			if(size < 0)return null;
			arr = new int[size][][];
			for(int i=0; i<size; i++){
				arr[i] = GetDoubleArray();
			}
			return arr;
		}

		public String[] GetStringArray(bool splitLine = true)
		{
			// With splitLine the whole array lives in one token: "2|a|b" gives {"a","b"}, and the
			// first piece is the count.
			string sep = (splitLine) ? "|" : DEF_SPLIT;
			String[] stream = StringUtil.Split(GetString(), sep);
			int size = java.lang.JInteger.ParseInt(stream[0]);
			if(size < 0)return null;
			String[] arr = new String[size];
			if(splitLine) {
				for(int i = 0; i <arr.Length; i++) {
					arr[i] = stream[i+1];
				}
			} else {
				// Without splitLine only the count is in the current token, and the elements are
				// the tokens that follow it.
				int tmp = 0;
				// A one-element array followed by a numeric token yields {""} and leaves that
				// token unread for the next Get.
				if(arr.Length == 1 && int.TryParse(stream_[pos_], out tmp)) { arr[0] = string.Empty; return arr;	}
				for(int i=0; i<arr.Length; i++)
				{
					arr[i] = GetString();
				}
			}
			return arr;
		}
		
		public short[] GetShortArray()
		{
			int size = GetInt();
			if(size < 0)return null;
			short[] arr = new short[size];
			for(int i=0; i<arr.Length; i++)
			{
				arr[i] = GetShort();
			}
			return arr;
		}

		public short[][] GetShortDoubleArray()
		{
			int size = GetInt();
			if(size < 0)return null;
			short[][] arr = new short[size][];
			for(int i=0; i<arr.Length; i++)
			{
				arr[i] = new short[GetInt()];
				for(int j=0; j<arr[i].Length; j++)
				{
					arr[i][j] = GetShort();
				}
			}
			return arr;
		}

		/// <summary>
		/// Works like the fixed-type array readers, but each element goes through Get(Type), so T
		/// must be one of its supported types.
		/// </summary>
		public T[] GetArray<T>()
		{
			int size = GetInt();
			if(size < 0)return null;
			T[] arr = new T[size];
			for(int i=0; i<arr.Length; i++)
			{
				arr[i] = Get<T>();
			}
			return arr;
		}
	}
}
