using bririlin.unity.ui;
using data;
using form;
using game;
using main;
using Program.Tests;
using UnityEngine;
using Xunit;

public class AppDataTests : IClassFixture<StartTests.Boot>
{
	// The race opens from black (its fade counts 24 down to 0) and leaves into it (0 up to 10).
	[Fact]
	public void AFadeIsBlackAtItsLastFrameAndGoneAtZero()
	{
		ShopTests.WaitBoot();	// the game view's size
		Frame.Begin();
		ext.util.Lib.FillFade(new Graphics(), 0, 24);
		Assert.Equal(0, Frame.Shapes);
		ext.util.Lib.FillFade(new Graphics(), 24, 24);
		Assert.Equal(1, Frame.Shapes);
	}

	[Fact]
	public void AZSortedObjectGivenAlphaZeroLikeVehiclesAndMoneyIsDrawn()
	{
		ShopTests.WaitBoot();
		AppData ap = AppData.GetInstance();
		Graphics g = new Graphics();
		Frame.Begin();
		ap.InsertGameObject(AppData.ZLIST_TMP, AppData.GOBJTYPE_COM, 0, 0, AppData.RESCOM_SEB_CURSOR, 0, 50, 50, 0, 0, 0, null, 1, null);
		ap.Zsort(AppData.ZLIST_TMP);
		ap.DrawZSortObjects(g, AppData.ZLIST_TMP, AppData.GOBJTYPEBITS_ALL, true, 0, 0);
		Assert.NotEqual(0, Frame.Images);
	}

	[Fact]
	public void AFacilityIsDrawnInTheZSortedPass()
	{
		ShopTests.WaitBoot();
		AppData ap = AppData.GetInstance();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		game.map.Building b = ((game.map.Map)ap.player_.GetCurrentMap()).buildAll_[0];
		Frame.Begin();
		ap.InsertGameObject(AppData.ZLIST_TMP, 0, 0, 50, 50, b, b.parent_);
		ap.Zsort(AppData.ZLIST_TMP);
		ap.DrawZSortObjects(new Graphics(), AppData.ZLIST_TMP, AppData.GOBJTYPEBITS_ALL, true, 0, 0);
		Assert.NotEqual(0, Frame.Images);
	}

	[Fact]
	public void AnEventTermGivesTheValueThenTheComparison()
	{
		ShopTests.WaitBoot();
		AppData ap = AppData.GetInstance();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		Assert.True(EventData.Term(new[] { new[] { EventData.TERM_TERM_PIONEER_RATIO, 0 } }));	// the ratio >= 0
		Assert.False(EventData.Term(new[] { new[] { EventData.TERM_TERM_PIONEER_RATIO, 101 } }));
	}
}
