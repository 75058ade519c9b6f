using form;
using game;
using main;
using Program.Tests;
using Xunit;

public class AppDataTests : IClassFixture<StartTests.Boot>
{
	[Fact]
	public void GetInstanceMakesTheOneAppDataWithTheBootAndTitleForms()
	{
		AppData a = AppData.GetInstance();
		Assert.Same(a, AppData.GetInstance());
		Assert.IsType<BootForm>(a.frmBoot_);
		Assert.IsType<TitleForm>(a.frmTitle_);
	}

	[Fact]
	public void ANewGameTakingAClearedGamesDataHasItsMoneyWithoutBookingItAsIncome()
	{
		ShopTests.WaitBoot();
		AppData ap = AppData.GetInstance();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		ap.player_.AddMoney(Player.MONEY_TYPE_OTHER, 30000);
		ap.SaveNextGame();
		try {
			ap.NewGame(0, string.Empty, true, 0, false, null, 0);
			Assert.Equal(50000, ap.player_.GetMoney());
			Assert.Equal(0, ap.player_.moneyTable_[Player.MONEY_TYPE_OTHER][Player.MONEY_MONTH][0]);
		} finally {
			ap.sysSave_.ints[AppData.SYSSAVEI_ADD_TAKE_SAVE_DATA] = 0;
		}
	}
}
