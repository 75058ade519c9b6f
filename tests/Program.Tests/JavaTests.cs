using java.io;
using java.lang;
using java.net;
using java.util;
using bririlin.unity.graph;
using Xunit;

namespace Program.Tests
{
	public class JavaTests
	{
		[Fact]
		public void BytesWrittenReadBackAfterSkip()
		{
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			bos.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
			bos.Write(0x1ff);
			ByteArrayInputStream bis = new ByteArrayInputStream(bos.ToByteArray());
			Assert.Equal(3, bis.Skip(3));
			Assert.Equal(2, bis.Available());
			Assert.Equal(4, bis.Read());
			Assert.Equal(0xff, bis.Read());
			Assert.Equal(-1, bis.Read());
		}

		[Fact]
		public void SeededRandomGivesJavaSequence()
		{
			JRandom r = new JRandom();
			r.SetSeed(42);
			Assert.Equal(-1170105035, r.NextInt());
			Assert.Equal(234785527, r.NextInt());
		}

		[Fact]
		public void SecondAndMillisecondGiveStartOfMinute()
		{
			long now = 1700000012345L;
			JCalendar cal = JCalendar.GetInstance();
			cal.SetTimeInMillis(now);
			Assert.Equal(0, (now - cal.Get(JCalendar.SECOND) * 1000 - cal.Get(JCalendar.MILLISECOND)) % 60000);
		}

		[Fact]
		public void EasingEndsAtTargetAndEasesOut()
		{
			Assert.Equal(-60, Graph.Easing(-60, 0, 8, 0, Graph.R_OUT));
			Assert.Equal(0, Graph.Easing(-60, 0, 8, 8, Graph.R_OUT));
			Assert.True(Graph.Easing(-60, 0, 8, 4, Graph.R_OUT) > Graph.Easing(-60, 0, 8, 4, Graph.LINEAR));
		}

		[Fact]
		public void UrlEncodingRoundTripsAsJava()
		{
			string encoded = URLEncoder.Encode("あ b*~", "UTF-8");
			Assert.Equal("%E3%81%82+b*%7E", encoded);
			Assert.Equal("あ b*~", URLDecoder.Decode(encoded));
		}
	}
}
