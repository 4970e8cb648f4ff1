/*
 * Shared id and task type for bill, diplomacy and military tasks; derived constructors set both.
 */
using UnityEngine;

public abstract class BaseTaskContent 
{
	public string id { get; protected set; }
	public TaskType type { get; protected set; }

	protected BaseTaskContent() 
	{
	}
}
