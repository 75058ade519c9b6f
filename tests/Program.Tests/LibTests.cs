using System.Collections.Generic;
using ext.util;
using Xunit;

public class LibTests
{
	[Fact]
	public void SortLargeFirstOrdersByJudgeAndKeepsTies()
	{
		var list = new List<object> { new long[] { 5, 0 }, new long[] { 9, 1 }, new long[] { 5, 2 }, new long[] { 1, 3 } };
		Lib.Sort(true, list, o => ((long[])o)[0]);
		Assert.Equal(new long[] { 9, 5, 5, 1 }, list.ConvertAll(o => ((long[])o)[0]));
		Assert.Equal(0, ((long[])list[1])[1]);
	}

	[Fact]
	public void CommaMoneyGroupsThousandsAndWritesTheUnit()
	{
		Assert.Equal("-1,234,567Ｇ", Lib.CommaMoney(-1234567));
		Assert.Equal("999Ｇ", Lib.CommaMoney(999));
	}

	[Fact]
	public void IntArraysRoundTripThroughStreams()
	{
		var os = new java.io.ByteArrayOutputStream();
		Lib.WriteIntDoubleArray(os, new[] { new[] { 1, -2 }, null });
		var back = Lib.ReadIntDoubleArray(new java.io.ByteArrayInputStream(os.ToByteArray()));
		Assert.Equal(new[] { 1, -2 }, back[0]);
		Assert.Null(back[1]);
	}
}
