/*
 * Loads content through the ContentManager singleton and checks that named tasks have the expected
 * type, that every DepartmentType has instructions help, every IssueType has an issue and
 * speeches, and that each listed intermission skit and the war data exist. Because the enums are
 * iterated, a new enum value without matching content fails here.
 */
using System;
using Xunit;

public class ContentTests : SceneTest
{
	[Fact]
	public void EveryDataFileLoadsAndTheNamedIdsResolve()
	{
		ContentManager content = ContentManager.instance;

		Assert.Equal(TaskType.Diplomacy, content.GetTask("Diplomacy01").type);
		Assert.Equal(TaskType.Diplomacy, content.GetTask("Diplomacy02").type);
		// The cast succeeds only if Diplomacy12 loads as DiplomacyTaskContent.
		Assert.True(((DiplomacyTaskContent)content.GetTask("Diplomacy12")).endWar);
		Assert.Equal(TaskType.Bill, content.GetTask("BillKids01").type);
		Assert.Equal(TaskType.Military, content.GetTask("Military01").type);

		foreach(DepartmentType department in Enum.GetValues(typeof(DepartmentType)))
		{
			Assert.NotNull(content.GetHelp("Instructions_" + department));
		}
		foreach(IssueType issue in Enum.GetValues(typeof(IssueType)))
		{
			Assert.NotNull(content.GetIssue(issue));
			Assert.NotEmpty(content.GetSpeeches(issue));
		}
		foreach(string skit in new string[] { "0_Opening", "0_Welcome", "1_EasingIn", "2_WarBegins", "3_WarContinuesBad", "3_WarContinuesGood", "3_WarEnds", "4_AgendaBad", "4_AgendaGood", "4_AgendaOk", "4_ApprovalBad", "4_ApprovalGood", "4_ApprovalOk", "4_OverallBad", "4_OverallBest", "4_OverallGood", "4_OverallOk", "4_WarBad", "4_WarGood", "4_WarOk" })
		{
			Assert.NotNull(content.GetSkit("Intermission_" + skit));
		}
		Assert.NotEmpty(content.GetWars());
		Assert.NotEmpty(content.GetWarNationIds());
	}
}
