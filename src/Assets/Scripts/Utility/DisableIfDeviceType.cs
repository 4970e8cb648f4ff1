/*
 * Deactivates its GameObject whenever it is enabled while Optimizer's device type is at or before
 * the configured one in enum order.
 */
using UnityEngine;

public class DisableIfDeviceType : MonoBehaviour 
{
	[SerializeField] private Optimizer.DeviceType _deviceType;

	private void OnEnable() 
	{
		if (Optimizer.instance.deviceType <= _deviceType) 
		{
			gameObject.SetActive(false);
		}
	}
}
