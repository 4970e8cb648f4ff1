using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void StartWithoutServerEndsOnTitleMenu()
	{
		Assert.True(View<TitleMenuView>().gameObject.activeSelf);
		Assert.False(View<LoadingView>().gameObject.activeSelf);
		Assert.Contains("MidCanvas/TitleMenuView/_buttonNewGame [button]", Look());
	}

}
