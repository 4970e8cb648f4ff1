// Stands in for the Google Analytics V4 plugin's GoogleAnalyticsV4: keeps logged hits; dispatching prints and clears them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	private readonly List<EventHitBuilder> _hits = new List<EventHitBuilder>();
	private readonly List<EventHitBuilder> _dispatched = new List<EventHitBuilder>();

	// Stand-in only: hits logged and not yet dispatched.
	public ReadOnlyCollection<EventHitBuilder> hits
	{
		get { return _hits.AsReadOnly(); }
	}

	// Stand-in only: every hit dispatched by this tracker, oldest first.
	public ReadOnlyCollection<EventHitBuilder> dispatched
	{
		get { return _dispatched.AsReadOnly(); }
	}

	#region Tracking

	public void LogEvent(EventHitBuilder builder)
	{
		_hits.Add(builder);
	}

	public void DispatchHits()
	{
		foreach (EventHitBuilder hit in _hits)
		{
			System.Console.WriteLine("[GoogleAnalytics] " + hit);
			_dispatched.Add(hit);
		}
		_hits.Clear();
	}

	#endregion
}
