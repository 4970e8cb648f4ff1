using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// This component adds pointer down, up, enter, and exist listeners to a game object. This class
/// is useful when an OnTriggerStay or OnTriggerEnter function is needed with a 2D game object as these
/// methods are not supported.
/// </summary>
public class PointerListeners : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Each action is optional; a null one is skipped. Assigning with = replaces any earlier
	/// listener, while += chains them. The event data is not passed on.
	/// </summary>
	public Action onDown;
	public Action onUp;
	public Action onEnter;
	public Action onExit;

	#region Callbacks

	public void OnPointerDown(PointerEventData eventData)
	{
		if(onDown != null) onDown();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(onUp != null) onUp();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if(onEnter != null) onEnter();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if(onExit != null) onExit();
	}

	#endregion
}
