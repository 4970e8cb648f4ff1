/*
 * Runs a help screen with two tabs of topics. Choosing a topic loads its title and text from
 * ContentManager, highlights it, and lets Next and Previous step through the current tab. Show
 * stops the turn timer and remembers whether it was already stopped, so Hide restarts it only if
 * it had been running. Setting toggles from code fires their listeners, so _ignoreToggles is
 * raised around every programmatic change to stop those listeners from re-entering topic
 * selection. The selected topic is tracked twice: in _lastTopic and in each
 * TopicContainer.isSelected flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpView : BaseView {

	[System.Serializable]
	public class TopicGroupContainer
	{
		public Transform container;

		public Toggle toggle;
		public ToggleGroup toggleGroup;

		public Color bgColor = Color.white;

		public TopicContainer[] topics;
	}

	[System.Serializable]
	public class TopicContainer
	{
		public string id;
		public Toggle toggle;
		public Transform highlight;
		public Transform contentImage;
		public Text textTopic;
		public Text textTopicHighlight;
		[HideInInspector] public bool isSelected;
	}

	[SerializeField] private Button _buttonBack;
	[SerializeField] private Button _buttonPrevious;
	[SerializeField] private Button _buttonNext;
	[SerializeField] private Text _textContent;
	[SerializeField] private Text _textHeader;
	[SerializeField] private Image _bgContentImage;

	[SerializeField] private TopicGroupContainer _gameplay;
	[SerializeField] private TopicGroupContainer _buildings;

	private bool _wasPaused;
	private bool _ignoreToggles;
	private TopicContainer _lastTopic;
	private TopicGroupContainer _currentGroup;

	void Awake()
	{
		_buttonBack.onClick.AddListener(HandleBackClick);
		_buttonNext.onClick.AddListener(HandleNextClick);
		_buttonPrevious.onClick.AddListener(HandlePreviousClick);

		_gameplay.toggle.onValueChanged.AddListener(HandleGameplayClick);
		_buildings.toggle.onValueChanged.AddListener(HandleBuildingsClick);

		string text;
		foreach (var topic in _gameplay.topics)
		{
			var t = topic;
			// The toggle's new value is ignored, so switching a topic on or off both lead to
			// HandleTopicToggleClick. ChangeActiveTopic then does nothing for a topic that is
			// already selected.
			topic.toggle.onValueChanged.AddListener(a=> { HandleTopicToggleClick(t); });
			text = ContentManager.instance.GetHelp(topic.id).title;
			topic.textTopic.text = text;
			topic.textTopicHighlight.text = text;
		}

		foreach (var topic in _buildings.topics)
		{
			var t = topic;
			topic.toggle.onValueChanged.AddListener(a=> { HandleTopicToggleClick(t); });
			text = ContentManager.instance.GetHelp(topic.id).title;
			topic.textTopic.text = text;
			topic.textTopicHighlight.text = text;
		}
	}

	public override bool Show ()
	{
		if (!base.Show ())
			return false;

		// The object stays inactive while every toggle and topic is reset, and is only activated
		// at the end of Show.
		gameObject.SetActive(false);

		var timer = Game.instance.turnTimer;
		// The value is true when the timer was not running on entry. Hide reads it so it does not
		// start a timer the player had stopped.
		_wasPaused = !timer.active;
		timer.Stop();

		_ignoreToggles = true;
		_gameplay.toggle.isOn = false;

		foreach(var topic in _gameplay.topics)
		{
			topic.toggle.isOn = false;
			topic.contentImage.gameObject.SetActive(false);
			topic.highlight.gameObject.SetActive(false);
			topic.isSelected = false;
		}

		_buildings.toggle.isOn = false;

		foreach(var topic in _buildings.topics)
		{
			topic.toggle.isOn = false;
			topic.contentImage.gameObject.SetActive(false);
			topic.highlight.gameObject.SetActive(false);
			topic.isSelected = false;
		}

		_ignoreToggles = false;

		_lastTopic = null;
		// Pointing _currentGroup at buildings before calling SetActiveGroup(_gameplay) makes the
		// group-change branch always run. That branch hides the buildings container, shows
		// gameplay, applies its colour and selects its first topic.
		_currentGroup = _buildings;

		SetActiveGroup(_gameplay);
		_gameplay.toggle.isOn = true;

		Game.instance.DisableGraphicsInViews(this);

		gameObject.SetActive(true);

		return true;
	}

	public override bool Hide()
	{
		if (!base.Hide())
			return false;

		if (!_wasPaused)
			Game.instance.turnTimer.Start();

		Game.instance.EnableGraphicsInViews();

		return true;
	}

	private void HandleBackClick()
	{
		Hide();
	}

	private void HandleNextClick()
	{
		if (_lastTopic == null)
			return;

		// If _lastTopic is not in the current group, GetTopicIndex gives -1 and Next selects topic
		// 0.
		var index = GetTopicIndex(_lastTopic);

		if (index + 1 < _currentGroup.topics.Length)
			ChangeActiveTopic(_currentGroup.topics[index + 1]);
	}

	private void HandlePreviousClick()
	{
		if (_lastTopic == null)
			return;

		var index = GetTopicIndex(_lastTopic);

		if (index - 1 >= 0)
			ChangeActiveTopic(_currentGroup.topics[index - 1]);
	}

	private int GetTopicIndex(TopicContainer topic)
	{
		for (int i = 0; i < _currentGroup.topics.Length; i++)
		{
			if (_currentGroup.topics[i] == topic)
				return i;
		}

		return -1;
	}

	private void UpdateNavButtons()
	{
		var index = GetTopicIndex(_lastTopic);

		// For example, with four topics an index of 3 disables Next and an index of 0 disables
		// Previous.
		_buttonNext.interactable = index + 1 < _currentGroup.topics.Length;
		_buttonPrevious.interactable = index - 1 >= 0;
	}

	private void HandleTopicToggleClick(TopicContainer topic)
	{
		if (_ignoreToggles)
			return;

		ChangeActiveTopic(topic);
	}

	/// <summary>
	/// Clears the previous topic's toggle, flag, image and highlight, then sets all of them for the
	/// new topic. The toggle writes in between run with _ignoreToggles raised, so they do not call
	/// back into this method.
	/// </summary>
	private void ChangeActiveTopic(TopicContainer topic)
	{
		if (topic.isSelected)
			return;

		_ignoreToggles = true;

		if (_lastTopic != null)
		{
			_lastTopic.toggle.isOn = false;
			_lastTopic.isSelected = false;
			_lastTopic.contentImage.gameObject.SetActive(false);
			_lastTopic.highlight.gameObject.SetActive(false);
		}

		_lastTopic = topic;

		var content = ContentManager.instance.GetHelp(topic.id);
		_textHeader.text = content.title;
		_textContent.text = content.content;
		
		topic.isSelected = true;
		topic.toggle.isOn = true;
		topic.contentImage.gameObject.SetActive(true);
		topic.highlight.gameObject.SetActive(true);

		UpdateNavButtons();

		_ignoreToggles = false;
	}

	private void HandleGameplayClick(bool value)
	{
		if (value)
			SetActiveGroup(_gameplay);
	}

	private void HandleBuildingsClick(bool value)
	{
		if (value)
			SetActiveGroup(_buildings);
	}

	private void SetActiveGroup(TopicGroupContainer group)
	{
		// Clicking the tab that is already active does nothing and keeps the current topic.
		if (_currentGroup != group)
		{
			_currentGroup.container.gameObject.SetActive(false);
			_currentGroup = group;
			_currentGroup.container.gameObject.SetActive(true);

			_bgContentImage.color = _currentGroup.bgColor;

			// Every group needs at least one topic, because the first topic is always selected
			// when its tab opens.
			ChangeActiveTopic(_currentGroup.topics[0]);
		}
	}
}
