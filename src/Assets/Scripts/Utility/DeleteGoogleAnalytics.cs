/*
 * Activates the assigned _ga GameObject on Start; _ga must be set in the Inspector.
 */
using UnityEngine;

public class DeleteGoogleAnalytics : MonoBehaviour
{
	[SerializeField] private GameObject _ga;
	
	private void Start()
	{
		_ga.SetActive(true);
	}
}
