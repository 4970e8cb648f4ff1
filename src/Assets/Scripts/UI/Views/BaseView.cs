/*
 * Base for screens that show and hide by activating their GameObject and announce it through
 * onShow and onHide. Show and Hide return false when the view is already in the requested state.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class BaseView : MonoBehaviour 
{
	public Action<BaseView> onShow;
	public Action<BaseView> onHide;
	
	public virtual bool Show()
	{
		if (gameObject.activeSelf)
		{
			return false;
		}

		gameObject.SetActive(true);
		if (onShow != null)
		{
			onShow(this);
		}
		
		return true;
	}
	
	public virtual bool Hide()
	{
		if (!gameObject.activeSelf)
		{
			return false;
		}

		StartCoroutine(Hide_Delay());
		return true;
	}
	
	private IEnumerator Hide_Delay()
	{
		// Deactivation waits for the end of the frame, so Hide returns before the object is
		// inactive and onHide fires later.
		yield return new WaitForEndOfFrame();
		gameObject.SetActive(false);
		if (onHide != null)
		{
			onHide(this);
		}
	}
}
