/*
 * Reads intermission skits as lists of dialog lines, using Skit to click through the view, and
 * checks which lines each ending condition picks. The year's own intermission follows endturn.
 * showintermission plays a chosen one from the console using the session's current values, so
 * tests set war, agenda and approval before calling it. The year-four skit has four lines: war,
 * agenda support, approval and an overall verdict.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IntermissionTests : YearTest
{
	[Fact]
	public void IntermissionSkitsBetweenYears()
	{
		ToFirstYearMessage();

		// the year's own intermission at its end
		CloseAide();
		Input("endturn");
		Assert.Equal(new[] { "The first year is over.", "The president is settling in well." }, Skit());
		// Ending year 1 moves the session to turn 2.
		Assert.Equal(2, Game.instance.session.currentTurn);

		// Turn4 by console: no war end, no agenda support, approval 60%
		Assert.Contains("Showing intermission: Turn4", Input("showintermission Turn4"));
		Assert.Equal(new[]
		{
			"The war is still not over.",
			"Congress does not back the plan for Education.",
			"Approval ratings are middling.",
			"This was a hard term."
		}, Skit());
	}

	[Fact]
	public void YearThreeSkitFollowsTheWar()
	{
		ToFirstYearMessage();

		Input("showintermission Turn3");
		Assert.Contains("holds.", Skit()[0]);

		Input("startwar true");
		// A war meter of 50 reads as nearly won and 49 as dragging on.
		Input("setwarmeter 50");
		Input("showintermission Turn3");
		Assert.Contains("is nearly won.", Skit()[0]);

		Input("setwarmeter 49");
		Input("showintermission Turn3");
		Assert.Contains("drags on.", Skit()[0]);
	}

	[Fact]
	public void YearFourRatingsPickTheSkits()
	{
		ToFirstYearMessage();
		EndYear();
		EndYear();
		Assert.Equal(3, Game.instance.session.currentTurn);

		// the war ends in year 3 (the aide's peace paper keeps the clock stopped meanwhile)
		Input("endwar");
		// With the war ended quickly, agenda 100 fully backs and 50 partly backs while 49 does
		// not; approval 70 is high, 40 middling and 39 low.
		Assert.Equal(new[] { "The war ended quickly.", "Congress fully backs the plan for Education.", "Approval ratings are high.", "Historians will call this a great term." },
			RatedSkit(100, 70));
		Assert.Equal(new[] { "The war ended quickly.", "Congress partly backs the plan for Education.", "Approval ratings are middling.", "This was a good term." },
			RatedSkit(50, 40));
		Assert.Equal(new[] { "The war ended quickly.", "Congress does not back the plan for Education.", "Approval ratings are low.", "This was an ordinary term." },
			RatedSkit(49, 39));

		// the war ends in year 4
		EndYear();
		Input("endwar");
		// The same ratings with a later war end drop the verdict from good to ordinary.
		Assert.Equal(new[] { "The war ended, though slowly.", "Congress partly backs the plan for Education.", "Approval ratings are middling.", "This was an ordinary term." },
			RatedSkit(50, 40));
	}

	/// <summary>
	/// Sets agenda and approval through the console before playing Turn4, so the skit reads those
	/// values.
	/// </summary>
	private static string[] RatedSkit(int agenda, int approval)
	{
		Input("setagenda " + agenda);
		Input("setapproval " + approval);
		Input("showintermission Turn4");
		return Skit();
	}

	/// <summary>
	/// The intermission's dialog texts, in order, clicking continue until it is over.
	/// </summary>
	private static string[] Skit()
	{
		List<string> texts = new List<string>();
		Text content = GameObject.Find("MidCanvas/IntermissionView/_content").GetComponent<Text>();
		// The cap of 20 clicks stops a view that never closes, and the assert after the loop then
		// fails instead of the test hanging.
		for(int i = 0; i < 20 && View<IntermissionView>().gameObject.activeSelf; i++)
		{
			texts.Add(content.text);
			Click("MidCanvas/IntermissionView/_buttonContinue");
		}
		Assert.False(View<IntermissionView>().gameObject.activeSelf);
		return texts.ToArray();
	}
}
