/*
 * Sets the max approval rating to 200, so an approval of 50 reads 25% on the sidebar: the meter
 * divides by the max, not by 100.
 */
using Xunit;

public class SidebarTests : SceneTest
{
	[Fact]
	public void ApprovalMeterIsOutOfMaxApproval()
	{
		StartNewGame();
		DismissAide();
		Settings.General settings = SettingsManager.instance.settings.generalSettings;
		settings.maxAgendaSupport = 10;
		settings.maxApprovalRating = 200;

		Input("setapproval 50");

		Assert.Contains("MidCanvas/HudView/_sidebarMount/_sidebarPrefab/_approval/text: \"25%\"", Look());
	}
}
