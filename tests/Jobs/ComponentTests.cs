/*
 * Places single components into the running scene and checks what each does on its own: pausing
 * through a shown view, delayed prefab spawning, hiding at waypoints, switching on a tracker
 * object and removing a debug object. It also checks the order of the FSM's Enter and Exit calls
 * and its state-enter event. Place sets inspector fields by reflection before the object goes
 * active. Step is a state that logs its enter and exit and always moves on to one fixed next
 * state.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

public class ComponentTests : SceneTest
{
	[Fact]
	public void ShowViewButtonShowsAndHidesItsViewPausingTheGame()
	{
		StartNewGame();
		DismissAide();
		// Name and value pairs for Place: the target view, whether to pause, and whether the
		// button shows or hides.
		Place<ShowViewButton>("ShowOverlay", "MidCanvas", "_view", View<OverlayView>(), "_pauseGame", true, "_mode", ShowViewButton.Mode.Show);
		Place<ShowViewButton>("HideOverlay", "MidCanvas", "_view", View<OverlayView>(), "_pauseGame", true, "_mode", ShowViewButton.Mode.Hide);
		// The turn timer runs while nothing covers the game; showing the overlay stops it and
		// hiding it starts it again.
		Assert.True(Game.instance.turnTimer.active);

		Click("MidCanvas/ShowOverlay/_button");
		Assert.True(View<OverlayView>().gameObject.activeSelf);
		Assert.False(Game.instance.turnTimer.active);

		Click("MidCanvas/HideOverlay/_button");
		Assert.False(View<OverlayView>().gameObject.activeSelf);
		Assert.True(Game.instance.turnTimer.active);

		// Paused before it was shown: hiding it leaves the game paused.
		Game.instance.turnTimer.Stop();
		Click("MidCanvas/ShowOverlay/_button");
		Click("MidCanvas/HideOverlay/_button");
		Assert.False(Game.instance.turnTimer.active);
	}

	[Fact]
	public void PrefabListSpawnerSpawnsItsPrefabsOnce()
	{
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Head");
		// With a 2 second delay, nothing has spawned after 1 second and both prefabs are children
		// after 3; the spawner component is then gone, comparing equal to null, while its object
		// keeps the children.
		PrefabListSpawner spawner = Place<PrefabListSpawner>("Spawner", "MidCanvas", "mode", PrefabListSpawner.Mode.Delayed, "delay", 2f, "prefabs", new GameObject[] { prefab, prefab });
		Transform spawned = spawner.transform;

		Engine.Run(1f);
		Assert.Equal(0, spawned.childCount);
		Engine.Run(2f);
		Assert.Equal(2, spawned.childCount);
		Assert.Equal("Head", spawned.GetChild(1).name);
		Assert.True(spawner == null);
	}

	[Fact]
	public void DisableOnWaypointHidesAtItsWaypoints()
	{
		StartNewGame();
		DismissAide();
		WaypointCreator capitol = GameObject.Find("BackCanvas/GameplayView/_waypointContainer/Capitol").GetComponent<WaypointCreator>();
		GameObject sign = Place<DisableOnWaypoint>("Sign", "BackCanvas/GameplayView", "_waypoints", new WaypointCreator[] { capitol }).gameObject;

		// Five seconds after the Capitol is clicked, the player stands at its waypoint and the
		// sign is hidden; the next turn shows it again.
		Click("BackCanvas/GameplayView/_buildings/capitol/_pointerListeners");
		Engine.Run(5f);
		Assert.Equal(capitol.id, ViewManager.instance.GetView<GameplayView>().player.currentWaypoint.id);
		Assert.False(sign.activeSelf);

		Input("endturn");
		ContinueIntermission();
		Assert.True(sign.activeSelf);
	}

	[Fact]
	public void DeleteGoogleAnalyticsTurnsTheTrackerOn()
	{
		// The tracker object starts inactive; one step after the component is placed, it is
		// active.
		GameObject tracker = new GameObject("GAv4");
		tracker.SetActive(false);
		Place<DeleteGoogleAnalytics>("Analytics", "MidCanvas", "_ga", tracker);

		Engine.Step();
		Assert.True(tracker.activeSelf);
	}

	[Fact]
	public void DebugObjectRemovesItself()
	{
		Place<DebugObject>("Debug", "MidCanvas");

		// The debug object is already gone right after Place, with no step between.
		Assert.Null(GameObject.Find("MidCanvas/Debug"));
	}

	[Fact]
	public void FsmRunsItsStates()
	{
		List<string> log = new List<string>();
		Step done = new Step("done", log, null);
		FSM fsm = new FSM(new Step("start", log, done));
		fsm.OnStateEnter += state => log.Add("entered " + ((Step)state).name);

		fsm.Update();
		fsm.Update();
		fsm.state = null;

		// In the expected trace the state-enter event fires for done but not for start, and
		// setting the state to null exits done without entering anything.
		Assert.Equal(new string[] { "enter start", "exit start", "enter done", "entered done", "exit done" }, log);
	}

	// An object under the parent carrying the component with its inspector values, activated once they are set.
	private static T Place<T>(string name, string parent, params object[] values) where T : Component
	{
		GameObject go = new GameObject(name);
		// Awake and OnEnable run only when the object is activated, so they already see the values
		// set below.
		go.SetActive(false);
		go.transform.SetParent(GameObject.Find(parent).transform, false);
		T component = go.AddComponent<T>();
		for(int i = 0; i < values.Length; i += 2)
		{
			// values holds name and value pairs: an odd count throws, and an unknown name gives a
			// null FieldInfo, which throws. These flags find private fields only when they are
			// declared on T itself, not on a base class.
			typeof(T).GetField((string)values[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, values[i + 1]);
		}
		go.SetActive(true);
		return component;
	}

	/// <summary>
	/// A test state that logs "enter" and "exit" with its name and returns the same next state from
	/// every Update.
	/// </summary>
	private class Step : FSM.State
	{
		public readonly string name;
		private readonly List<string> _log;
		private readonly FSM.State _next;

		public Step(string name, List<string> log, FSM.State next)
		{
			this.name = name;
			_log = log;
			_next = next;
		}

		public override void Enter()
		{
			_log.Add("enter " + name);
		}

		public override FSM.State Update()
		{
			return _next;
		}

		public override void Exit()
		{
			_log.Add("exit " + name);
		}
	}
}
