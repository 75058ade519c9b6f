using form;
using main;
using Xunit;

public class AppDataTests
{
	[Fact]
	public void GetInstanceMakesTheOneAppDataWithTheBootAndTitleForms()
	{
		AppData a = AppData.GetInstance();
		Assert.Same(a, AppData.GetInstance());
		Assert.IsType<BootForm>(a.frmBoot_);
		Assert.IsType<TitleForm>(a.frmTitle_);
	}
}
