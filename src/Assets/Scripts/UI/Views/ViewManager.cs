using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Loads the views from their prefabs under the named canvases, and finds, hides and unloads them.
/// </summary>
public class ViewManager : MonoBehaviour
{
	#region Singleton Logic

	// Singleton instance.
	public static ViewManager instance { get; private set; }

	#endregion

	#region Internals

	// The folder (under Resources) holding one prefab per view, named after the view's type.
	private const string PREFAB_FOLDER = "Prefabs/";

	// The loaded views by their type.
	private Dictionary<Type, BaseView> _views;

	#endregion

	#region Hooks

	private void Awake()
	{
		instance = this;

		_views = new Dictionary<Type, BaseView>();
	}

	#endregion

	#region Public functions

	// Instantiates the views of the given types under the named canvas, lets a frame pass so they start,
	// then deactivates them and calls onComplete. Views already loaded are left as they are.
	public void LoadViews<T>(Action onComplete, string canvas, params T[] types)
	{
		Transform parent = transform.Find(canvas);
		List<BaseView> loaded = new List<BaseView>();
		foreach(T item in types)
		{
			Type type = item as Type;
			if(_views.ContainsKey(type))
			{
				continue;
			}

			GameObject prefab = Resources.Load<GameObject>(PREFAB_FOLDER + type.Name);
			GameObject viewObject = Instantiate(prefab, parent, false);
			viewObject.name = type.Name;

			BaseView view = viewObject.GetComponent(type) as BaseView;
			_views[type] = view;
			loaded.Add(view);
		}

		StartCoroutine(LoadViews_CR(loaded, onComplete));
	}

	// Destroys the views of the given types.
	public void UnloadViews(params Type[] types)
	{
		foreach(Type type in types)
		{
			BaseView view;
			if(_views.TryGetValue(type, out view))
			{
				_views.Remove(type);
				Destroy(view.gameObject);
			}
		}
	}

	// Returns the loaded view of the given type, or null when it is not loaded.
	public T GetView<T>() where T : BaseView
	{
		BaseView view;
		if(_views.TryGetValue(typeof(T), out view))
		{
			return view as T;
		}

		return null;
	}

	public BaseView[] GetAllViews()
	{
		return _views.Values.ToArray();
	}

	// Hides every view that is shown.
	public void HideAllViews()
	{
		foreach(BaseView view in GetAllViews())
		{
			if(view.gameObject.activeSelf)
			{
				view.Hide();
			}
		}
	}

	#endregion

	#region Coroutines

	private IEnumerator LoadViews_CR(List<BaseView> views, Action onComplete)
	{
		// Let a frame pass so the new views run their Start.
		yield return null;

		foreach(BaseView view in views)
		{
			view.gameObject.SetActive(false);
		}

		if(onComplete != null)
		{
			onComplete();
		}
	}

	#endregion
}
