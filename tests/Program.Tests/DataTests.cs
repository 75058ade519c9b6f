using Xunit;
using data;
using ext.util;

namespace Program.Tests
{
	// Data rows need main.AppData: these run once the whole game builds.
	public class DataTests : IClassFixture<StartTests.Boot>
	{
		// id name explain firstFind rank cost material_[[harvest 0, 3]] time get_[[3, 7]] clientType clientID infinite openEvent findTalk_[10, 11] icon
		const string INVENTION_ROW = "4\tSnow gun\tMakes snow\t0\t-1\t0\t1\t2\t0\t3\t3600\t1\t2\t3\t7\t1\t2\t1\t-1\t2\t10\t11\t5";
		// Harvest 0 with 5 in stock at the start (firstGet_).
		const string HARVEST_ROW = "0\tWood\t0\t0\t0\t0\t-\t5\t0\t0\t-\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t0\t-1\t0\t0";

		static T Row<T>(string row) where T : BaseData, new()
		{
			T d = new T();
			d.DataLoad(new StringArrayStream(row, "\t"));
			d.NewGame();
			d.FindNewDelete();
			return d;
		}

		[Fact]
		public void InventionRowParsesNestedArrays()
		{
			Invention inv = Row<Invention>(INVENTION_ROW);
			Assert.Equal(new[] { new[] { 0, 3 } }, inv.material_);
			Assert.Equal(new[] { new[] { 3, 7 } }, inv.get_);
			Assert.Equal(new[] { 10, 11 }, inv.findTalk_);
			Assert.Equal(3600, inv.time_);
			Assert.Equal(5, inv.icon_);
			Assert.Equal(1, inv.new_);
		}

		[Fact]
		public void ResearchUsesMaterialsAndCompletesAfterItsTime()
		{
			BaseData.apdat_ = main.AppData.GetInstance();
			Harvest wood = Row<Harvest>(HARVEST_ROW);
			BaseData.apdat_.harvestList_ = new[] { wood };
			Invention inv = Row<Invention>(INVENTION_ROW);

			inv.StartExe();
			Assert.Equal(2, wood.GetNum());
			Assert.True(inv.IsExe());
			// GameForm.ProgressTime adds the elapsed game seconds to every running research.
			inv.exeTime_ += 1800;
			Assert.Equal(50, inv.GetExeRatio());
			Assert.False(inv.IsComplete());
			inv.exeTime_ += 1800;
			Assert.True(inv.IsComplete());
		}

		[Fact]
		public void ThePumpkinVisitsAtTenFromTheSecondMonthAndSellsItsWaresForTheirPrice()
		{
			ShopTests.WaitBoot();
			main.AppData ap = main.AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			form.FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			ap.save_.ints[main.AppData.SAVEI_MONTH] = 2;
			ap.save_.ints[main.AppData.SAVEI_SEC] = 60 * 60 * 10 - 1;
			int[] item = ap.pumpkinList_[0].item_[0];	// {type (0: a harvest), price, id, num}, as SubForm.DrawPumpkin reads it
			Harvest h = ap.harvestList_[item[2]];
			int num = h.GetNum();
			Assert.True(MenuTests.PressUntil(() => form.FormManager.GetInstance().GetTopForm() is form.SubForm s && s.type_ == form.SubForm.TYPE_PUMPKIN));
			int cost = new form.SubForm().IsHalfDay() ? item[1] / 2 : item[1];
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, cost - ap.player_.GetMoney());	// its price exactly in hand

			Assert.True(MenuTests.PressUntil(() => h.GetNum() == num + item[3]));
			Assert.Equal(0, ap.player_.GetMoney());
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 20000);

			// its last ware, a race item (the player's one source of them), once its thanks are over
			int[] wax = ap.pumpkinList_[0].item_[2];
			RallyItem r = ap.rallyItemList_[wax[2]];
			long had = r.GetNum();
			for (int i = 0; i < 20 && !(form.FormManager.GetInstance().GetTopForm() is form.SubForm s && s.type_ == form.SubForm.TYPE_PUMPKIN); i++) MenuTests.Press(UnityEngine.KeyCode.Return);
			for (int f = 0; f < 5; f++) MenuTests.Frame();
			MenuTests.Press(UnityEngine.KeyCode.LeftArrow);
			Assert.True(MenuTests.PressUntil(() => r.GetNum() == had + wax[3]));
		}
	}
}
