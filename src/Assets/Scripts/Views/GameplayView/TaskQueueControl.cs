/*
 * Shows the player's queued tasks as a column of reusable QueuedTaskControl items. Awake creates a
 * fixed number of hidden instances into _taskPool. Add moves one of them into _taskQueue at a
 * given index, and Remove and Clear move them back to the pool. After most changes every queued
 * item is renumbered to a 1-based slot that follows its queue position, and SetSlot(0) marks an
 * item that is leaving. OnEnable rebuilds the queue from the session's playerTasks, and
 * _taskEnabled keeps repeated enable or disable calls from acting twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class TaskQueueControl : MonoBehaviour
{
	// ******************************
	// Events
	// ******************************
	public Action<QueuedTaskControl> onQueuedTaskClick;

	// ******************************
	// Inspector Fields
	// ******************************
	[SerializeField] private QueuedTaskControl _queueTaskPrefab = null;
	
	// ******************************
	// Members
	// ******************************
	private List<QueuedTaskControl> _taskPool = null;
	/// <summary>
	/// Queue index i is shown as slot i+1, and _taskPool holds the instances not currently queued.
	/// </summary>
	private List<QueuedTaskControl> _taskQueue = null;
	/// <summary>
	/// Lets DisableTasks and EnableTasks act only when the state actually changes.
	/// </summary>
	private bool _taskEnabled = false;

	// ******************************
	// MonoBehaviour Methods
	// ******************************
	private void Awake()
	{
        _taskPool = new List<QueuedTaskControl>();
        _taskQueue = new List<QueuedTaskControl>();
        _taskEnabled = true;

        // Ensure prefab isn't clutting the hierarchy
        for (int childIndex = transform.childCount - 1; childIndex >= 0; childIndex--)
        {
            // DestroyImmediate removes each child at once and shifts the later indices down, so
            // the loop walks backwards; the children are gone before the pooled instances are
            // mounted under the same transform.
            DestroyImmediate(transform.GetChild(childIndex).gameObject);
        }

        // Create pooled tasks
        for (int i = 0; i < SettingsManager.instance.settings.tasks.maxQueuedTasks; i++)
		{
			// The pool size is fixed here, so once all instances are queued, Add logs an error and
			// does nothing.
			QueuedTaskControl queuedTaskInstance = Util.Mount<QueuedTaskControl>(_queueTaskPrefab, transform);
			queuedTaskInstance.gameObject.SetActive(false);
			queuedTaskInstance.onClick += HandleOnQueuedTaskClick;

            _taskPool.Add(queuedTaskInstance);
		}
	}
	
	private void OnEnable()
	{
        GameSession session = Game.instance.session;
        // Returns any items left from the previous enable to the pool first, so rebuilding does
        // not duplicate entries.
        Clear();

        // Setup the queue based on what we currently have,
        // since the save only loads tasks when they're activated.
        for (int i = 0; i < session.playerTasks.Count; i++)
        {
            // Passing i appends each task in session order, so tasks A, B and C end up in slots 1,
            // 2 and 3.
            Add(session.playerTasks[i], i);
        }
    }

	// ******************************
	// Public Methods
	// ******************************
	public void ShowTutorial()
	{
		if( _taskQueue.Count > 0 )
		{
			// Only the last queued item, the one with the highest slot number, shows the tutorial.
			_taskQueue[_taskQueue.Count - 1].ShowTutorial ();
		}
	}

	public void HideTutorial()
	{
		foreach( QueuedTaskControl queuedTask in _taskQueue )
		{
			queuedTask.HideTutorial();
		}
	}

	public void DisableTasks()
	{
		if( _taskEnabled )
		{
			_taskEnabled = false;

			foreach( QueuedTaskControl queuedTask in _taskQueue )
			{
				queuedTask.Disabled();
			}

			// Pooled items are disabled too, so an item that Add takes from the pool later already
			// matches the disabled state.
			foreach( QueuedTaskControl queuedTask in _taskPool )
			{
				queuedTask.Disabled();
			}
		}
	}

	public void EnableTasks(bool animate = true)
	{
		if( !_taskEnabled )
		{
			_taskEnabled = true;

			if( animate )
			{
				StartCoroutine(EnableTasks_CR());
			}
			else
			{
				foreach( QueuedTaskControl queuedTask in _taskQueue )
				{
					queuedTask.Enabled();
				}
				
				foreach( QueuedTaskControl queuedTask in _taskPool )
				{
					queuedTask.Enabled();
				}
			}
		}
	}

	private IEnumerator EnableTasks_CR()
	{
		// Works on a copy because Add or Remove may change _taskQueue during the waits, and
		// changing a list while a foreach runs over it throws.
		List<QueuedTaskControl> taskQueue = new List<QueuedTaskControl>(_taskQueue);

		foreach( QueuedTaskControl queuedTask in taskQueue )
		{
			queuedTask.Enabled();
			queuedTask.Wave();
			// Staggers the wave: with three queued tasks they enable at 0, 0.1 and 0.2 seconds,
			// and the pool is enabled at 0.3 seconds.
			yield return new WaitForSeconds(0.1f);
		}

		List<QueuedTaskControl> taskPool = new List<QueuedTaskControl>(_taskPool);

		foreach( QueuedTaskControl queuedTask in taskPool )
		{
			queuedTask.Enabled();
		}
	}

	public void Expire(int slot)
	{
		_taskQueue[slot].Expire();
	}

	public void HideSlot(int slot)
	{
		_taskQueue[slot].gameObject.SetActive(false);
	}

	public void ShowSlot(int slot)
	{
        _taskQueue[slot].gameObject.SetActive(true);

        for (int i = 0; i < _taskQueue.Count; i++)
		{
            _taskQueue[i].SetSlot(i + 1);
        }
    }

	public int GetSlot(string taskId)
	{
		for(int i = 0; i < _taskQueue.Count; i++)
		{
			if(_taskQueue[i].taskId == taskId)
			{
				return i;
			}
		}

		// Returns -1 when no queued item carries the id.
		return -1;
	}

	public void Clear()
    {
		// Walks backwards so that removing entries does not skip any.
		for (int i = _taskQueue.Count - 1; i > -1; i--)
		{
			QueuedTaskControl queuedTask = _taskQueue[i];
			_taskPool.Add(queuedTask);
			_taskQueue.Remove(queuedTask);

			queuedTask.SetSlot(0);
        }
    }

	public void Remove( string taskId, bool sort = true )
    {
		bool foundTask = false;

		foreach( QueuedTaskControl queuedTask in _taskQueue )
		{
			if( queuedTask.taskId == taskId )
			{
				foundTask = true;

				_taskPool.Add(queuedTask);
				// Removing inside the foreach works only because the loop breaks right after;
				// another iteration would make the enumerator throw.
				_taskQueue.Remove(queuedTask);

				// A visible item hides through SetSlot(0) and is deactivated in
				// RemoveQueueTask_Complete when onHidden fires; an inactive item is left as it is.
				if( queuedTask.gameObject.activeInHierarchy )
				{
					queuedTask.onHidden += RemoveQueueTask_Complete;
					queuedTask.SetSlot (0);
				}

				break;
			}
		}

		if(!foundTask)
		{
			return;
		}
		
		// With sort false, the remaining items keep their old slot numbers.
		if( sort )
		{
			// Sort queue
			for (int i = 0; i < _taskQueue.Count; i++)
			{
				_taskQueue[i].SetSlot(i + 1);
			}
		}
    }
	
	private void RemoveQueueTask_Complete(QueuedTaskControl task)
	{
		// Unsubscribes so that this pooled item is not deactivated again the next time it is
		// reused and hidden.
		task.onHidden -= RemoveQueueTask_Complete;
		task.gameObject.SetActive(false);
	}

	public void Add( string taskId, int index )
    {
        if( _taskPool.Count == 0 )
        {
            Debug.LogError("Task pool is empty!");
            return;
        }

        BaseTaskContent content = ContentManager.instance.GetTask(taskId);
		QueuedTaskControl queuedTask = _taskPool[0];
		
		_taskPool.Remove(queuedTask);

		queuedTask.taskId = taskId;
        queuedTask.gameObject.SetActive(true);
        queuedTask.transform.localPosition = Vector3.zero;
        queuedTask.transform.localScale = Vector3.one;
        // The sibling index counts in reverse of queue order; for example, with two queued items
        // and index 0 the new item becomes sibling 2.
        queuedTask.transform.SetSiblingIndex(_taskQueue.Count - index);

        
		// The index must lie between 0 and the current queue count, otherwise Insert throws.
		_taskQueue.Insert (index, queuedTask);

		queuedTask.SetType (content);

		for (int i = 0; i < _taskQueue.Count; i++)
		{
			// Inserting X at index 0 into [A, B] gives [X, A, B] with slots 1, 2 and 3.
			_taskQueue[i].SetSlot(i+1);
		}
    }

	// ******************************
	// Event Handlers
	// ******************************
	private void HandleOnQueuedTaskClick( QueuedTaskControl queuedTask )
	{
		// Forwards a click from any pooled item, whether it is queued or not.
		if( this.onQueuedTaskClick != null )
		{
			this.onQueuedTaskClick(queuedTask);
		}
	}
}
