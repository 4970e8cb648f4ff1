/*
 * Drives the main map view. It keeps the ten department buildings in an indexable list, shows the
 * mailbox count and a congress indicator, and zooms by scaling this transform while moving
 * _content. Show subscribes to mailbox changes and to show/hide events of the aide view, the help
 * view and the HUD's full task preview; Hide removes the same handlers. Those events pause the
 * congress indicator animation while another panel is up and resume it afterwards. ZoomTo and
 * Unzoom share one coroutine and refuse to start while either is running. They report through
 * onZoomStart, onZoomEnd and a per-call completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine.UI;

public class GameplayView : BaseView
{
	[SerializeField] private PlayerControl _player;
	[SerializeField] private ZoomSettings _zoomSettings;

	[SerializeField] private Text _mailboxText;
	[SerializeField] private Animator _congressIndicatorAnimator;
	[SerializeField] private Animator _mailboxAnimator;
	[SerializeField] private Transform _content;
	[SerializeField] private Transform _waypointContainer;
	[SerializeField] private Buildings _buildings;

	[System.Serializable]
	public class ZoomSettings
	{
		public float zoom;
		public AnimationCurve inPanCurve;
		public AnimationCurve inZoomCurve;
		public AnimationCurve outPanCurve;
		public AnimationCurve outZoomCurve;
	}

	[System.Serializable]
	public class Buildings
	{
		public BuildingControl defense;
		public BuildingControl health;
		public BuildingControl treasury;
		public BuildingControl education;
		public BuildingControl energy;
		public BuildingControl security;
		public BuildingControl whiteHouse;
		public BuildingControl capitol;
		public BuildingControl state;
		public BuildingControl airport;
	}

	public System.Action onZoomStart;
	public System.Action onZoomEnd;

	/// <summary>
	/// Built once in Awake and never resized, so GetBuilding's index stays valid.
	/// </summary>
	private List<BuildingControl> _buildingsList;

	private System.Action _zoomComplete;
	private Coroutine _crZoom;
	/// <summary>
	/// Holds the count from the previous update, so only an increase in mail plays the new-mail
	/// animation and sound.
	/// </summary>
	private int _lastMailCount;

	/// <summary>
	/// AsReadOnly wraps the live list, so callers see later changes but cannot add or remove
	/// buildings.
	/// </summary>
	public ReadOnlyCollection<BuildingControl> buildings { get { return _buildingsList.AsReadOnly(); } }
	public PlayerControl player { get { return _player; } }

	public bool isZoomingTo { get; private set; }
	public bool isUnZooming { get; private set; }
	public WaypointManager waypointManager { get; private set; }

	void Awake()
	{
		_mailboxText.text = "0";

		// GetBuilding indexes this list by the enum's integer value, so this order has to follow
		// the order of DepartmentType.
		_buildingsList = new List<BuildingControl>()
		{
			_buildings.defense,
			_buildings.health,
			_buildings.treasury,
			_buildings.education,
			_buildings.energy,
			_buildings.security,
			_buildings.whiteHouse,
			_buildings.capitol,
			_buildings.state,
			_buildings.airport
		};

		isZoomingTo = false;
		isUnZooming = false;
	}

	void Start()
	{
		// waypointManager is created in Start, which runs after the first OnEnable, hence the null
		// check in OnEnable.
		waypointManager = new WaypointManager(_waypointContainer);
	}

	void OnEnable()
	{
		// Positions are not refreshed during an unzoom; Unzoom_Complete refreshes them once the
		// motion ends.
		if (waypointManager != null && !isUnZooming)
			waypointManager.UpdatePositions();

		_mailboxText.text = Game.instance.session.mailboxQueue.Count.ToString();

		if (GetBuilding(DepartmentType.Capitol).isAvailable)
			EnableCongressIndicator();
		else
			DisableCongressIndicator();
	}

	public override bool Show()
	{
		if (!base.Show())
			return false;

		var session = Game.instance.session;
		session.onMailboxQueueChanged += HandleOnMailboxTasksChanged;

		Game.instance.PlayMusic((session.warState == WarState.Peace) ? Game.MusicType.GamePeaceTime : Game.MusicType.GameWarTime);

		// Storing the current count first makes the call below count as no increase, so showing
		// the view does not trigger the new-mail effect.
		_lastMailCount = session.mailboxQueue.Count;
		HandleOnMailboxTasksChanged(session.mailboxQueue);

		var aide = ViewManager.instance.GetView<AideView>();
		aide.onHide += HandleViewHide;
		aide.onShow += HandleViewShow;

		var help = ViewManager.instance.GetView<HelpView>();
		help.onHide += HandleViewHide;
		help.onShow += HandleViewShow;

		var hud = ViewManager.instance.GetView<HudView>();
		hud.currentTaskControl.onFullPreviewShow += HandleFullPreviewShow;
		hud.currentTaskControl.onFullPreviewHide += HandleFullPreviewHide;

		return true;
	}

	public override bool Hide()
	{
		if (!base.Hide())
			return false;

		var session = Game.instance.session;
		session.onMailboxQueueChanged -= HandleOnMailboxTasksChanged;

		var aide = ViewManager.instance.GetView<AideView>();
		aide.onHide -= HandleViewHide;
		aide.onShow -= HandleViewShow;

		var help = ViewManager.instance.GetView<HelpView>();
		help.onHide -= HandleViewHide;
		help.onShow -= HandleViewShow;

		var hud = ViewManager.instance.GetView<HudView>();
		hud.currentTaskControl.onFullPreviewShow -= HandleFullPreviewShow;
		hud.currentTaskControl.onFullPreviewHide -= HandleFullPreviewHide;

		return true;
	}

	private void HandleFullPreviewShow()
	{
		_congressIndicatorAnimator.speed = 0;
	}

	private void HandleFullPreviewHide()
	{
		_congressIndicatorAnimator.speed = 1;
	}
	
	private void HandleViewHide(BaseView view)
	{
		_congressIndicatorAnimator.speed = 1;
	}

	private void HandleViewShow(BaseView view)
	{
		_congressIndicatorAnimator.speed = 0;
	}

	private void HandleOnMailboxTasksChanged(ReadOnlyCollection<string> tasks)
	{
		// Changes that arrive while the view is inactive are skipped here; OnEnable rewrites the
		// count text when the view comes back.
		if (!gameObject.activeSelf)
			return;

		_mailboxText.text = tasks.Count.ToString();
		_mailboxAnimator.SetBool("On", tasks.Count > 0);

		// For example, going from 2 to 3 messages fires NewMail and the sound, while going from 3
		// to 2 only updates the text and the On flag.
		if (tasks.Count > _lastMailCount)
		{
			_mailboxAnimator.SetTrigger("NewMail");
			Game.instance.PlaySFX("nice_nav_08");
		}

		_lastMailCount = tasks.Count;
	}

	public void EnableCongressIndicator()
	{
		// The parameter is only set once the animator is initialized; before that the call does
		// nothing.
		if (_congressIndicatorAnimator.isInitialized)
			_congressIndicatorAnimator.SetBool("CongressTooltip", true);
	}

	public void DisableCongressIndicator()
	{
		if (_congressIndicatorAnimator.isInitialized)
			_congressIndicatorAnimator.SetBool("CongressTooltip", false);
	}

	public void DisableAllBuildingClicks()
	{
		foreach (var building in _buildingsList)
			building.isClickable = false;
	}

	public void EnableAllBuildingClicks()
	{
		foreach (var building in _buildingsList)
			building.isClickable = true;
	}

	public BuildingControl GetBuilding(DepartmentType department)
	{
		return _buildingsList[(int)department];
	}

	#region Zoom
	public void ResetZoom()
	{
		// Snaps straight back to the unzoomed state and stops any running zoom without calling
		// onZoomEnd or the pending completion callback.
		transform.localScale = Vector3.one;
		_content.position = Vector3.zero;
		
		isUnZooming = false;
		isZoomingTo = false;

		if (_crZoom != null)
		{
			StopCoroutine(_crZoom);
			_crZoom = null;
		}
	}

	public void Unzoom(System.Action onComplete = null)
	{
		// An overlapping request is logged and dropped, and its onComplete is never called.
		if (isUnZooming || isZoomingTo)
		{
			Debug.LogError("Busy!");
			return;
		}

		Game.instance.PlaySFX("cameraMove");

		_zoomComplete = onComplete;
		isUnZooming = true;

		// Unzooming targets position zero and scale 1, using the out curves.
		_crZoom = StartCoroutine(Zoom(Vector3.zero, 1, _zoomSettings.outZoomCurve, _zoomSettings.outPanCurve, Unzoom_Complete));

		if (onZoomStart != null)
			onZoomStart();
	}

	/// <summary>
	/// Refreshes waypoint positions, which OnEnable skips while an unzoom is running, then clears
	/// the busy flag before running the stored callback.
	/// </summary>
	public void Unzoom_Complete()
	{
		if (waypointManager != null)
			waypointManager.UpdatePositions();

		isUnZooming = false;

		if (_zoomComplete != null)
			_zoomComplete();
	}

	public void ZoomTo(Vector3 position, System.Action onComplete = null)
	{
		if (isUnZooming || isZoomingTo)
		{
			Debug.LogError("Busy!");
			return;
		}

		Game.instance.PlaySFX("cameraMove");

		_zoomComplete = onComplete;
		isZoomingTo = true;
		
		_crZoom = StartCoroutine(Zoom(position, _zoomSettings.zoom, _zoomSettings.inZoomCurve, _zoomSettings.inPanCurve, ZoomTo_Complete));

		if (onZoomStart != null)
			onZoomStart();
	}

	public void ZoomTo_Complete()
	{
		isZoomingTo = false;

		if (_zoomComplete != null)
			_zoomComplete();
	}

	private IEnumerator Zoom(Vector3 position, float zoom, AnimationCurve zoomCurve, AnimationCurve panCurve, System.Action onComplete)
	{
		float startTime = Time.time;
		float time = 0;
		// The length of the pan curve, taken from its last key, sets the duration for both curves.
		// For example, a last key at 0.8 means time reaches 1 after 0.8 seconds.
		float duration = panCurve.keys[panCurve.keys.Length-1].time;

		float zoomLastFrame = transform.localScale.x;

		var posStart = _content.position;
		var posDiff = position - posStart;

		var scaleStart = transform.localScale;
		var scale = new Vector3(zoom,zoom,1);
		var scaleDiff = scale - scaleStart;

		while (time < 1)
		{
			time = (Time.time - startTime) / duration;

			transform.localScale = scaleStart + (scaleDiff * zoomCurve.Evaluate(time));

			// While the scale is shrinking, the pan offset is applied as is. While it grows or
			// holds, the offset is multiplied by the current scale. For example, with a pan value
			// of 0.5 and a scale of 1.5, the content moves 0.75 of posDiff.
			if (zoomLastFrame > transform.localScale.x)
				_content.position = posStart + (posDiff * panCurve.Evaluate(time));
			else
				_content.position = posStart + (posDiff * panCurve.Evaluate(time) * transform.localScale.x);

			zoomLastFrame = transform.localScale.x;

			yield return null;
		}
		
		// During this 0.25 second pause the busy flag is still set, so new zoom requests are still
		// rejected.
		yield return new WaitForSeconds(0.25f);

		_crZoom = null;

		if (onZoomEnd != null)
			onZoomEnd();

		// onZoomEnd fires before the completion callback, and only that callback clears
		// isZoomingTo or isUnZooming.
		if (onComplete != null)
			onComplete();
	}
	#endregion
}
