/*
 * Holds the tunable values for one difficulty, grouped into nested serializable classes that are
 * edited in the inspector. SettingsManager keeps one of these components for Normal and one for
 * Hard, and returns one of them based on the current session's difficulty. The only behaviour in
 * the class is an editor gizmo. When the object is selected, it draws a red wire sphere around
 * each WaypointCreator in the scene, with a radius of generalSettings.queueMessageDistance, so
 * that distance can be tuned visually.
 */
using UnityEngine;

/// <summary>
/// The tunable settings of the game for a single difficulty.
/// </summary>
public class Settings : MonoBehaviour
{
	#region Editor

	[Header("Settings")]
	[Tooltip("General game settings.")]
	public General generalSettings;

	[Tooltip("ImpactPoint settings.")]
	public ImpactPoints impactPointSettings;

	[Tooltip("Intermission settings.")]
	public Intermission intermissionSettings;

	[Tooltip("War settings.")]
	public War warSettings;

	[Tooltip("Task settings.")]
	public Tasks tasks;

	[Tooltip("Agenda support modifiers for various game events.")]
	public AgendaModifiers agendaModifiers;

	[Tooltip("Approval modifiers for various game events.")]
	public ApprovalModifiers approvalModifiers;

	[Tooltip("The list of game turns.")]
	public Turn[] turns;

	#endregion

	#region Hooks

	/// <summary>
	/// Unity calls this only in the editor, and only while this object is selected. It finds every
	/// WaypointCreator in the open scene, so with none in the scene the loop draws nothing. For
	/// example, with queueMessageDistance at its default of 0.3, each waypoint gets a sphere of
	/// radius 0.3 world units.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		// Draw the queue message distance around each waypoint.
		WaypointCreator[] creators = Object.FindObjectsOfType<WaypointCreator>();
		if(creators != null)
		{
			foreach(WaypointCreator creator in creators)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawWireSphere(creator.transform.position, generalSettings.queueMessageDistance);
			}
		}
	}

	#endregion

	#region Data types

	/// <summary>
	/// Field initializers here, such as 0.2 or 0.3, only seed a newly added component. Values saved
	/// in the scene or prefab replace them, so editing a default does not change existing settings
	/// objects.
	/// </summary>
	[System.Serializable]
	public class General
	{
		[Tooltip("Volume of music when in buildings.")]
		public float buildingMusicVolume;

		[Tooltip("Duration of the fade.")]
		public float buildingMusicVolumeDuration;

		[Tooltip("The rate at which approval decreases over time.")]
		public float approvalDecay;

		[Tooltip("Maximum agenda support.")]
		public int maxAgendaSupport;

		[Tooltip("Maximum approval rating.")]
		public int maxApprovalRating;

		[Tooltip("The value of approval rating at the start of the game.")]
		public int startApprovalRating;

		[Tooltip("Delay before a revised bill arrives in the mailbox.")]
		public Utils.MinMaxInt updatedBillDelay;

		[Tooltip("Speed at which the player moves around the map.")]
		public float playerSpeed;

		[Tooltip("Number of speech options the player can make before the session ends.")]
		public int numCongressOptions;

		[Tooltip("Duration that a congress invitation lasts.")]
		public int congressInviteDuration;

		[Tooltip("Duration of diplomacy flights.")]
		public float flightDuration;

		/// <summary>
		/// The Range attribute limits this and the next two thresholds to fractions between 0 and 1
		/// in the inspector. Values assigned from code are not clamped.
		/// </summary>
		[Tooltip("If the approval rating falls below this threshold, the player will see 'Aide_ApprovalZero' tutorial.")]
		[Range(0f, 1f)]
		public float zeroApprovalMessageThreshold;

		[Range(0f, 1f)]
		[Tooltip("If the approval rating falls below this threshold, the player will see 'Aide_ApprovalLow' tutorial.")]
		public float lowApprovalTutorialThreshold = 0.2f;

		[Tooltip("The chance that players will see bills that match their agenda once they reach 100% agenda support.")]
		[Range(0f, 1f)]
		public float billAgendaChance = 0.3f;

		/// <summary>
		/// Besides its gameplay use, this value is the radius of the red spheres drawn in
		/// OnDrawGizmosSelected.
		/// </summary>
		[Tooltip("Min distance the player must be from their destination to have aide messages queued until they leave the building or choose a new destination.")]
		public float queueMessageDistance = 0.3f;

		[Tooltip("Threshold for either Aide_SoLong or Aide_SoLongBad to appear.")]
		public float soLongApprovalThreshold = 0.4f;
	}

	/// <summary>
	/// Unlike the other groups, these fields have no tooltips. The initial values 25, 5, 500, 1000
	/// and 500 apply only to new components, because serialized values override them.
	/// </summary>
	[System.Serializable]
	public class ImpactPoints
	{
		public int approval = 25;
		public int agenda = 5;
		public int agendaBonus = 500;
		public int warBonusYear3 = 1000;
		public int warBonusYear4 = 500;
	}

	[System.Serializable]
	public class Intermission
	{
		/// <summary>
		/// The year 3 war value and the year 4 agenda and approval values are fractions limited to
		/// the range 0 to 1. The two year 4 war values are plain integers with no range, so they
		/// are on a different scale.
		/// </summary>
		[Range(0f, 1f)]
		public float year3WarGood;

		public int year4WarGood;
		public int year4WarOk;

		[Range(0f, 1f)]
		public float year4AgendaGood;

		[Range(0f, 1f)]
		public float year4AgendaOk;

		[Range(0f, 1f)]
		public float year4ApprovalGood;

		[Range(0f, 1f)]
		public float year4ApprovalOk;
	}

	/// <summary>
	/// Each value is a plain int with no Range, so the inspector accepts any amount, including
	/// negative ones. The sign that is entered is the sign that is stored.
	/// </summary>
	[System.Serializable]
	public class War
	{
		[Tooltip("Threshold before a diplomacy that ends the war is given.")]
		public int endWarThreshold;

		[Tooltip("When a military task is completed.")]
		public int militaryCompleted;

		[Tooltip("When a military task is failed (wrong force or not completed by end of turn).")]
		public int militaryFailed;

		[Tooltip("When a diplomacy task is completed as president.")]
		public int diplomacyCompletedPresident;

		[Tooltip("When a diplomacy task is completed as Secretary of State.")]
		public int diplomacyCompletedState;

		[Tooltip("When a diplomacy task is failed (player delegated SOS when should have went in person).")]
		public int diplomacyFailed;
	}

	[System.Serializable]
	public class Tasks
	{
		[Tooltip("The number of slots that should be reserved for military tasks.")]
		public int reservedMilitarySlots;

		[Tooltip("Maximum number of tasks that can be in the player's queue (this number includes the current task).")]
		public int maxQueuedTasks;

		/// <summary>
		/// There are four Task entries, one for each kind of task, and each entry holds only the
		/// header colour and text for that kind.
		/// </summary>
		public Task bill;
		public Task peace;
		public Task war;
		public Task military;

		[Range(0f, 1f)]
		[Tooltip("When a military task would normally fire but player is not at war, this is the chance for a random bill, otherwise a random diplomacy is chosen.")]
		public float militaryBillChance = 0.75f;

		/// <summary>
		/// If headerColor is never set in the inspector, the Color struct keeps its default of all
		/// zero components. That is black with zero alpha, which makes the header transparent.
		/// </summary>
		[System.Serializable]
		public class Task
		{
			[Tooltip("The header color.")]
			public Color headerColor;

			[Tooltip("The header text.")]
			public string headerText;
		}
	}

	[System.Serializable]
	public class AgendaModifiers
	{
		[Tooltip("When the player says the correct option to congress.")]
		public int speechCorrect;

		[Tooltip("When the player says the wrong option to congress.")]
		public int speechWrong;
	}

	[System.Serializable]
	public class ApprovalModifiers
	{
		[Tooltip("Modifiers for bills.")]
		public Bills bills;

		[Tooltip("Modifiers for diplomacy.")]
		public Diplomacy diplomacy;

		[Tooltip("Modifiers for military.")]
		public Military military;

		[System.Serializable]
		public class Bills
		{
			[Tooltip("When the player successfully delegates a law.")]
			public int delegateSuccess;

			[Tooltip("When the player fails to delegate a law.")]
			public int delegateFail;

			[Tooltip("When the player passes a bill that is related to their agenda.")]
			public int passAgendaRelated;

			[Tooltip("When the player passes a good policy.")]
			public int passGood;

			[Tooltip("When the player passes a bad policy.")]
			public int passBad;

			[Tooltip("When the player vetos a good policy.")]
			public int vetoGood;

			[Tooltip("When the player vetos a bad policy.")]
			public int vetoBad;
		}

		[System.Serializable]
		public class Diplomacy
		{
			[Tooltip("When the player correctly delegates a diplomacy task as President.")]
			public int delegateSuccessPresident;

			[Tooltip("When the player correctly delegates a diplomacy task as Secretary of State.")]
			public int delegateSuccessState;

			[Tooltip("When the player incorrectly delegates a diplomacy task.")]
			public int delegateFail;
		}

		[System.Serializable]
		public class Military
		{
			[Tooltip("When a military task is completed.")]
			public int militaryCompleted;

			[Tooltip("When a military task is failed (wrong force or not completed by end of turn).")]
			public int militaryFailed;
		}
	}

	/// <summary>
	/// Each element of the turns array configures one turn. It sets the intermission shown at the
	/// end of the turn, which buildings and HUD parts are enabled, what congress shows, and the
	/// events scheduled during the turn.
	/// </summary>
	[System.Serializable]
	public class Turn
	{
		[Tooltip("Intermission to show at end of turn.")]
		public IntermissionView.Type intermission;

		[Tooltip("Enable/disable buildings at start.")]
		public Buildings buildings;

		[Tooltip("Determines what is shown when the player visits congress this turn.")]
		public CongressType congressType;

		public HudOptions hudOptions;
		public bool clearMailbox;
		public bool clearQueue;

		[Tooltip("The list of events that will occur during a turn.")]
		public ScheduledEvent[] events;

		[Tooltip("Duration of each turn (year) in seconds. Use -1 for infinite time. Original value 90.")]
		public int duration = -1;

		[Tooltip("The displayed year during this turn.")]
		public int displayYear = 1;

		[Tooltip("The displayed year during this turn.")]
		public bool enableApprovalDecay = true;

		/// <summary>
		/// Every building defaults to enabled except capitol. Capitol has no initializer, so it
		/// takes the bool default of false.
		/// </summary>
		[System.Serializable]
		public class Buildings
		{
			public bool capitol;
			public bool defense = true;
			public bool health = true;
			public bool treasury = true;
			public bool education = true;
			public bool energy = true;
			public bool security = true;
			public bool whiteHouse = true;
			public bool state = true;
			public bool airport = true;
		}

		[System.Serializable]
		public class HudOptions
		{
			public bool enableClock = true;
			public bool enableSidebar = true;
			public bool enableHelp = true;
		}

		/// <summary>
		/// Unity stores enum fields by their integer value. Inserting or reordering members here
		/// would therefore change which congress type existing turn data selects.
		/// </summary>
		public enum CongressType
		{
			Inaguration,
			AgendaSpeech,
			Farewell
		}
	}

	/// <summary>
	/// A single scheduled event pairs a kind of event with a content ID and a time value. The same
	/// integer storage applies to its Type enum, so the order of the members must stay stable once
	/// events are authored.
	/// </summary>
	[System.Serializable]
	public class ScheduledEvent
	{
		public Type type;
		public string contentId;
		public float time;

		public enum Type
		{
			Bill,
			War,
			Diplomacy,
			Military,
			Congress,
			Aide
		}
	}

	#endregion
}
