using System;
using System.Reflection;
using bririlin.unity.system;
using system;
using system.billing;
using system.coin;
using Xunit;

namespace Program.Tests
{
	// The install bonus' part of the service data, which the system save holds from the first save on.
	public class InstallTests : IClassFixture<StartTests.Boot>
	{
		static readonly FieldInfo INSTANCE = typeof(BririlinBase).GetField("instance_", BindingFlags.NonPublic | BindingFlags.Static);

		public InstallTests(StartTests.Boot boot) { }

		[Fact]
		public void TheFirstSaveOfTheServiceDataReadsBackWithTheInstallBonusAndThePartsAfterIt()
		{
			ShopTests.WaitBoot();
			object booted = INSTANCE.GetValue(null);
			try {
				INSTANCE.SetValue(null, null);
				BririlinService first = BririlinService.GetInstance();
				first.Init(100, "dev", "api", null, 0, true);
				MyCoin.GetInstance().Add(5, MyBilling.GetInstance().GetSales()[0]);
				byte[] coin = MyCoin.GetInstance().Write();
				byte[] data = first.Write();

				INSTANCE.SetValue(null, null);
				BririlinService next = BririlinService.GetInstance();
				next.Init(100, "dev", "api", data, 0, true);
				Assert.True(next.Check(BririlinService.FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA));
				Assert.Equal(coin, MyCoin.GetInstance().Write());
			} finally {
				INSTANCE.SetValue(null, booted);
			}
		}
	}
}
