/*
 * Opens help from the HUD during the first year and walks its gameplay and buildings tabs,
 * checking headers, contents, and that paging and tabs show one group's topics at a time. The
 * second test checks the turn timer. Help stops a running clock and starts it again on close. If
 * the aide had already stopped the clock, closing help leaves it stopped. EventSystem.Click
 * returning false marks the disabled ends of the page list.
 */
using UnityEngine.EventSystems;
using Xunit;

public class HelpTests : YearTest
{
	[Fact]
	public void HelpScreensFromTheHud()
	{
		IntoFirstYear();
		Click("MidCanvas/HudView/_buttonHelp");
		string look = Look();
		Assert.Contains("HelpView/_textHeader: \"Your Term\"", look);
		Assert.Contains("HelpView/_textContent: \"Serve four years. Keep approval high, win support for your issue and end the war.\"", look);
		Assert.Contains("HelpView/_gameplay/topics[4]/textTopic: \"The War\"", look);
		// Gameplay has five topics, indexed 0 to 4, with The War last.
		Assert.DoesNotContain("HelpView/_gameplay/topics[5]", look);
		// The HUD clock is hidden while help is open.
		Assert.DoesNotContain("HudView/_clock", look);

		Click("MidCanvas/HelpView/_buttonNext");
		Assert.Contains("HelpView/_textHeader: \"The Mailbox\"", Look());

		Click("MidCanvas/HelpView/_tabs/buildings");
		Assert.Contains("HelpView/_textHeader: \"White House\"", Look());
		Click("MidCanvas/HelpView/_buildings/topics[2]/toggle");
		Assert.Contains("HelpView/_textContent: \"Military tasks and defense laws go here.\"", Look());
		Click("MidCanvas/HelpView/_tabs/gameplay");
		Assert.Contains("HelpView/_textHeader: \"Your Term\"", Look());
		Assert.DoesNotContain("HelpView/_buildings/", Look());

		Click("MidCanvas/HelpView/_buttonBack");
		Assert.False(View<HelpView>().gameObject.activeSelf);
		Assert.Contains("HudView/_clock/_yearText: \"YEAR 1\"", Look());
	}

	[Fact]
	public void HelpPausesTheClockAndPagesWithinItsGroup()
	{
		IntoFirstYear();

		// a running clock stops for help and runs again after it
		Click("MidCanvas/HudView/_buttonHelp");
		Assert.False(Game.instance.turnTimer.active);
		Assert.False(EventSystem.Click("MidCanvas/HelpView/_buttonPrevious"));
		// Four Next presses move from the first gameplay topic to the fifth and last.
		for(int i = 0; i < 4; i++)
		{
			Click("MidCanvas/HelpView/_buttonNext");
		}
		Assert.Contains("HelpView/_textHeader: \"The War\"", Look());
		Assert.False(EventSystem.Click("MidCanvas/HelpView/_buttonNext"));
		Click("MidCanvas/HelpView/_buttonPrevious");
		Assert.Contains("HelpView/_textHeader: \"Congress\"", Look());
		Click("MidCanvas/HelpView/_buttonBack");
		Assert.True(Game.instance.turnTimer.active);

		// a clock stopped by the aide stays stopped after help
		Input("invitetocongress");
		Assert.False(Game.instance.turnTimer.active);
		Click("MidCanvas/HudView/_buttonHelp");
		Click("MidCanvas/HelpView/_buttonBack");
		Assert.False(Game.instance.turnTimer.active);
		Assert.True(View<AideView>().gameObject.activeSelf);
	}
}
