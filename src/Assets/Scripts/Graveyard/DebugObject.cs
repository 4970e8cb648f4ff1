/*
 * Destroys its own GameObject as soon as it wakes, with no condition.
 */
using UnityEngine;

public class DebugObject : MonoBehaviour 
{
	private void Awake() 
	{
		DestroyImmediate(gameObject);
	}
}
