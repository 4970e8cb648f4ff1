/*
 * Tests walking the map by clicking buildings and advancing engine time, on top of the year
 * helpers from YearTest. The first test records each waypoint the player reaches through
 * onCurrentWaypointChanged. It then checks that inside a building the map is hidden and scaled up,
 * the turn timer is paused and the delegation view is shown, and that leaving undoes all of this.
 * The second test reads shortest paths straight from the WaypointManager through Path. The third
 * test checks that only an open building flashes and that it takes two tooltip clicks before the
 * player starts walking.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : YearTest
{
	[Fact]
	public void WalkTheMapIntoABuildingAndOut()
	{
		IntoFirstYear();
		GameplayView gameplay = View<GameplayView>();
		List<string> walked = new List<string>();
		// The handler is attached before the click and the run, so the list holds the name of each
		// waypoint reached during the walk, in order.
		gameplay.player.onCurrentWaypointChanged += waypoint => walked.Add(waypoint.name);

		Click("BackCanvas/GameplayView/_buildings/education/_pointerListeners");
		Engine.Run(3f);

		Assert.Equal(new[] { "WhiteHouse", "Plaza", "EastRoad", "Education" }, walked);
		Assert.Equal(8, Game.instance.session.waypointID);
		// While the player is inside a building, the map object is inactive, scaled to 2 and the
		// turn timer is stopped; lines further down check that leaving restores scale 1,
		// reactivates the map and restarts the timer.
		Assert.False(gameplay.gameObject.activeSelf);
		Assert.Equal(2f, gameplay.transform.localScale.x);
		Assert.False(Game.instance.turnTimer.active);
		Assert.Contains("DelegationView/_content/header: \"Education\"", Look());

		// After leaving, the player stays at the Education waypoint instead of walking back.
		Click("MidCanvas/DelegationView/_content/buttonLeave");
		Engine.Run(2f);
		Assert.True(gameplay.gameObject.activeSelf);
		Assert.Equal(1f, gameplay.transform.localScale.x);
		Assert.True(Game.instance.turnTimer.active);
		Assert.Equal("Education", gameplay.player.currentWaypoint.name);
	}

	[Fact]
	public void PathsAreShortestByDistance()
	{
		StartNewGame();
		WaypointManager map = View<GameplayView>().waypointManager;

		// both ways have three steps; by State is shorter than by the Plaza, the Capitol's first neighbour
		Assert.Equal(new[] { "Capitol", "State", "WestRoad", "Treasury" }, Path(map, "Capitol", "Treasury"));
		// both ways have three steps; by the East Road is shorter than by the Capitol
		Assert.Equal(new[] { "WhiteHouse", "Plaza", "EastRoad", "Airport" }, Path(map, "WhiteHouse", "Airport"));
		Assert.Equal(new[] { "State", "Capitol", "Airport" }, Path(map, "State", "Airport"));
		// A path from a waypoint to itself is a one-element list holding that waypoint, not an
		// empty list.
		Assert.Equal(new[] { "Energy" }, Path(map, "Energy", "Energy"));
	}

	[Fact]
	public void TooltipsAndFlashingFollowAvailability()
	{
		// the inauguration: only the Capitol is open
		StartNewGame();
		CloseAide();
		GameplayView gameplay = View<GameplayView>();
		// Each building's flash is the Image under its Flash child: the open Capitol's colour must
		// change within half a second, while the closed Defense building stays white.
		Image capitolFlash = gameplay.transform.Find("_buildings/capitol/Flash/_buildingImage").GetComponent<Image>();
		Image defenseFlash = gameplay.transform.Find("_buildings/defense/Flash/_buildingImage").GetComponent<Image>();
		Color before = capitolFlash.color;
		Engine.Run(0.5f);
		Assert.NotEqual(before, capitolFlash.color);
		Assert.Equal(Color.white, defenseFlash.color);

		// a closed building's tooltip goes nowhere
		Click("BackCanvas/GameplayView/_buildings/defense/Tooltip/_tooltipListeners");
		// The closed tooltip is clicked twice, which is the number of clicks that starts a walk on
		// an open building, so a walk started by the second click would be caught.
		Click("BackCanvas/GameplayView/_buildings/defense/Tooltip/_tooltipListeners");
		Assert.False(gameplay.player.isMoving);
		Assert.Equal("WhiteHouse", gameplay.player.currentWaypoint.name);

		// the first click opens the tooltip, the second walks there
		Assert.DoesNotContain("capitol/Tooltip/_largeTooltipListeners", Look());
		Click("BackCanvas/GameplayView/_buildings/capitol/Tooltip/_tooltipListeners");
		Assert.Contains("BackCanvas/GameplayView/_buildings/capitol/Tooltip/_largeTooltipListeners [clickable]", Look());
		Assert.False(gameplay.player.isMoving);
		Click("BackCanvas/GameplayView/_buildings/capitol/Tooltip/_tooltipListeners");
		Engine.Run(3f);
		Assert.Equal("Capitol", gameplay.player.currentWaypoint.name);
		Assert.True(View<AgendaSelectionView>().gameObject.activeSelf);
	}

	/// <summary>
	/// Looks up both ends by name and maps FindPath's waypoints to their names, so a path compares
	/// as a string array that includes both its start and its end.
	/// </summary>
	private static string[] Path(WaypointManager map, string from, string to)
	{
		return map.FindPath(map.GetWaypointByName(from), map.GetWaypointByName(to)).ConvertAll(x => x.name).ToArray();
	}
}
