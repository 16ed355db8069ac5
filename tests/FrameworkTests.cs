using UnityEngine;
using VelriNex;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void J01_BootInitsEveryManagerAndLoadsTitle()
	{
		TestGame.Boot();
		Assert.True(ManagerManager.instance.isInitedAllManager);
		Assert.True(AdManager.instance.isInited);
		Assert.True(AD_AdMob.ins.isInited && AD_AMoAdManager.ins.isInited);
		Assert.NotNull(DialogManager.instance);
		Assert.Equal("Title", Application.loadedLevelName);
	}
}
