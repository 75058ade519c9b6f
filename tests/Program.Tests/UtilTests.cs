using System.IO;
using System.IO.Compression;
using System.Text;
using bririlin.unity.util;
using ext.util;
using java.io;
using Xunit;

namespace Program.Tests
{
	public class UtilTests
	{
		static Property NewBlock()
		{
			Property inner = new Property(new Property[0], new int[] { 5 }, new long[0], new string[0], new byte[0][]);
			return new Property(new Property[] { inner }, new int[] { 1, 2 }, new long[] { 3 }, new string[] { "a", null }, new byte[][] { new byte[0], null });
		}

		// A level's value runs from the low end at level 1 to the high end at the top (skis', foods' and facilities' prices,
		// stocks and parameters); a list of 10 at 5 a page fills 2 pages, 11 needs 3, none still shows 1.
		[Fact]
		public void LevelsAndPagesRunFromTheFirstToTheLast()
		{
			Assert.Equal(new[] { 10, 20, 50 }, new[] { ext.util.Lib.GetLvParam(1, 5, 10, 50), ext.util.Lib.GetLvParam(2, 5, 10, 50), ext.util.Lib.GetLvParam(5, 5, 10, 50) });
			Assert.Equal(new[] { 2, 3, 1 }, new[] { ext.util.Lib.GetPageMax(10, 5), ext.util.Lib.GetPageMax(11, 5), ext.util.Lib.GetPageMax(0, 5) });
		}

		[Fact]
		public void SaveBlockWrittenThroughPropertyAndStreamUtilReadsBackEqual()
		{
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bos, -123456789);
			StreamUtil.WriteLong(bos, long.MinValue + 7);
			StreamUtil.WriteShort(bos, -2);
			StreamUtil.WriteByte(bos, (sbyte)-5);
			StreamUtil.WriteBoolean(bos, true);
			StreamUtil.WriteFloat(bos, 1.25f);
			StreamUtil.WriteString(bos, "ゲレンデ");
			StreamUtil.WriteString(bos, "");	// an empty one (a delayed event's parameter) stays empty, not null
			StreamUtil.Write(bos, new byte[] { 9, 8 }, true);
			Property save = NewBlock();
			save.props[0].ints[0] = 42;
			save.ints[1] = -1;
			save.lngs[0] = 1L << 40;
			save.strs[1] = "名前";
			save.bins[1] = bos.ToByteArray();

			Property load = NewBlock();
			load.Load(save.ToByteArray());

			Assert.Equal(42, load.props[0].ints[0]);
			Assert.Equal(new int[] { 1, -1 }, load.ints);
			Assert.Equal(1L << 40, load.lngs[0]);
			Assert.Equal(new string[] { "a", "名前" }, load.strs);
			ByteArrayInputStream bis = new ByteArrayInputStream(load.bins[1]);
			Assert.Equal(-123456789, StreamUtil.ReadInt(bis));
			Assert.Equal(long.MinValue + 7, StreamUtil.ReadLong(bis));
			Assert.Equal(-2, StreamUtil.ReadShort(bis));
			Assert.Equal(-5, StreamUtil.ReadByte(bis));
			Assert.True(StreamUtil.ReadBoolean(bis));
			Assert.Equal(1.25f, StreamUtil.ReadFloat(bis));
			Assert.Equal("ゲレンデ", StreamUtil.ReadString(bis));
			Assert.Equal("", StreamUtil.ReadString(bis));
			Assert.Equal(new byte[] { 9, 8 }, StreamUtil.Read(bis, true));
		}

		[Fact]
		public void LoadingAnOlderSmallerBlockKeepsTheNewDefaults()
		{
			Property old = new Property(new Property[0], new int[] { 7 }, new long[0], new string[0], new byte[0][]);
			Property load = NewBlock();
			load.Load(old.ToByteArray());
			Assert.Equal(new int[] { 7, 2 }, load.ints);
			Assert.Equal(3, load.lngs[0]);
			Assert.Equal(5, load.props[0].ints[0]);
		}

		[Fact]
		public void SplitKeepsEmptyFieldsOfATabSeparatedRow()
		{
			Assert.Equal(new string[] { "12", "", "名前", "", "" }, StringUtil.Split("12\t\t名前\t\t", "\t"));
		}

		[Fact]
		public void ReplaceFillsNumberedPlaceholdersFromTabSeparatedArguments()
		{
			Assert.Equal("A→B→A", StringUtil.Replace("<0>→<1>→<0>", "A\tB"));
			Assert.Equal("<0>以上", StringUtil.Replace("<0>以上", string.Empty));	// empty arguments leave the placeholders for the caller to fill
		}

		[Fact]
		public void JarInflaterReadsEntriesOfAZipInMemory()
		{
			MemoryStream ms = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true)) {
				using (Stream s = zip.CreateEntry("text.txt").Open()) {
					byte[] b = Encoding.UTF8.GetBytes("はい\tYes\r\n\r\nいいえ\tNo\n");
					s.Write(b, 0, b.Length);
				}
			}
			JarInflater jar = new JarInflater(ms.ToArray());
			Assert.Equal(-1, jar.GetSize("none.txt"));
			Assert.Null(StringUtil.LoadStringArray(jar, "none.txt"));
			Assert.Equal(new string[] { "はい\tYes", "", "いいえ\tNo" }, StringUtil.LoadStringArray(jar, "text.txt"));
			Assert.Equal(new string[] { "はい\tYes", "いいえ\tNo" }, StringUtil.LoadStringArray(jar, "text.txt", true));
			jar.Close();
		}

		[Fact]
		public void LanguageTranslatesThroughTheTextTable()
		{
			Language.SetTextTable(new string[][] { new string[] { "<0>個", "<0> pcs" } });
			Assert.Equal(Language.Japanese() ? "3個" : "3 pcs", Language.LT("<0>個", "3"));
			Assert.Equal("未訳", Language.LT("未訳"));
			Assert.Equal("お金が足りません", game.Player.GetLowCostText(game.Player.LOW_COST_MONEY));
		}

		[Fact]
		public void StringArrayStreamParsesAGameTableRow()
		{
			StringArrayStream s = new StringArrayStream("12\t-3\tリフト\t3\t1\t2\t30\t\t 7 \t1|2");
			Assert.Equal(12, s.GetInt());
			Assert.Equal(-3, s.GetByte());
			Assert.Equal("リフト", s.GetString());
			Assert.Equal(new int[] { 1, 2, 30 }, s.GetIntArray());
			Assert.Equal("", s.GetString());
			Assert.Equal(7L, s.GetLong());
			Assert.Equal(new string[] { "1", "2" }, s.GetSplit("|"));
			Assert.False(s.IsRead());
		}
	}
}
