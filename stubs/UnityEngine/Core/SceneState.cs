// Stands in for Unity's scene: the root objects, the lifecycle calls, Destroy.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class SceneState
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		private static readonly List<Object> _pendingDestroy = new List<Object>();

		#region Activation

		// A hierarchy made outside the scene (a clone, a placeholder) joins it, inactive parts included.
		internal static void JoinScene(GameObject gameObject)
		{
			gameObject._inScene = true;
			foreach (Transform child in gameObject.transform._children)
			{
				JoinScene(child.gameObject);
			}
		}

		internal static void HandleLiveChange(GameObject gameObject, bool wasLive)
		{
			bool isLive = gameObject.isLive;
			if (isLive && !wasLive) Activate(gameObject);
			else if (!isLive && wasLive) Deactivate(gameObject);
		}

		internal static void Activate(GameObject gameObject)
		{
			if (!gameObject.isLive) return;
			foreach (Component component in gameObject._components.ToArray())
			{
				if (!gameObject.isLive) return;
				Behaviour behaviour = component as Behaviour;
				if ((object)behaviour != null && !behaviour._destroyed) Wake(behaviour);
			}
			foreach (Transform child in gameObject.transform._children.ToArray())
			{
				if (child.gameObject.isLive) Activate(child.gameObject);
			}
		}

		internal static void Wake(Behaviour behaviour)
		{
			if (!behaviour._awoken)
			{
				behaviour._awoken = true;
				behaviours.Add(behaviour);
				Reflect.CallLifecycle(behaviour, "Awake");
			}
			if (behaviour.enabled && !behaviour._onEnabled && !behaviour._destroyed && behaviour.gameObject.isLive) Enable(behaviour);
		}

		internal static void Enable(Behaviour behaviour)
		{
			if (behaviour._onEnabled) return;
			behaviour._onEnabled = true;
			Reflect.CallLifecycle(behaviour, "OnEnable");
		}

		internal static void Disable(Behaviour behaviour)
		{
			if (!behaviour._onEnabled) return;
			behaviour._onEnabled = false;
			Reflect.CallLifecycle(behaviour, "OnDisable");
		}

		// Deactivation: OnDisable, and the coroutines of the object and its children stop.
		internal static void Deactivate(GameObject gameObject)
		{
			foreach (Component component in gameObject._components.ToArray())
			{
				Behaviour behaviour = component as Behaviour;
				if ((object)behaviour == null) continue;
				Disable(behaviour);
				MonoBehaviour monoBehaviour = behaviour as MonoBehaviour;
				if ((object)monoBehaviour != null) Coroutines.StopAll(monoBehaviour);
			}
			foreach (Transform child in gameObject.transform._children.ToArray())
			{
				Deactivate(child.gameObject);
			}
		}

		#endregion

		#region Frame

		// Start before the first Update, Update, Invokes, coroutines, LateUpdate.
		internal static void RunFrame()
		{
			Behaviour[] current = behaviours.ToArray();
			foreach (Behaviour behaviour in current)
			{
				if (!behaviour._onEnabled || behaviour._started || behaviour._destroyed) continue;
				behaviour._started = true;
				Reflect.CallLifecycle(behaviour, "Start");
			}
			// This stub never calls FixedUpdate. Unity calls it on active behaviours at fixed time
			// steps, before Update.
			foreach (Behaviour behaviour in current)
			{
				if (behaviour._onEnabled && behaviour._started && !behaviour._destroyed) Reflect.CallLifecycle(behaviour, "Update");
			}
			Invocations.Run();
			Coroutines.Run(false);
			foreach (Behaviour behaviour in current)
			{
				if (behaviour._onEnabled && behaviour._started && !behaviour._destroyed) Reflect.CallLifecycle(behaviour, "LateUpdate");
			}
		}

		#endregion

		#region Destroy

		internal static void DestroyLater(Object obj)
		{
			if (!_pendingDestroy.Contains(obj)) _pendingDestroy.Add(obj);
		}

		internal static void DestroyPending()
		{
			while (_pendingDestroy.Count > 0)
			{
				Object[] pending = _pendingDestroy.ToArray();
				_pendingDestroy.Clear();
				foreach (Object obj in pending)
				{
					if (Object.IsAlive(obj)) DestroyNow(obj);
				}
			}
			behaviours.RemoveAll(behaviour => behaviour._destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject gameObject = obj as GameObject;
			Component component = obj as Component;
			if ((object)gameObject != null) DestroyGameObject(gameObject);
			else if (component is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if ((object)component != null) DestroyComponent(component);
			else obj._destroyed = true;
		}

		private static void DestroyGameObject(GameObject gameObject)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(gameObject, all);
			foreach (GameObject item in all)
			{
				foreach (Component component in item._components.ToArray())
				{
					Behaviour behaviour = component as Behaviour;
					if ((object)behaviour != null) Disable(behaviour);
				}
			}
			foreach (GameObject item in all)
			{
				foreach (Component component in item._components.ToArray())
				{
					Behaviour behaviour = component as Behaviour;
					if ((object)behaviour != null && behaviour._awoken && !behaviour._destroyed) Reflect.CallLifecycle(behaviour, "OnDestroy");
				}
			}
			Transform parent = gameObject.transform.parent;
			if ((object)parent != null) parent._children.Remove(gameObject.transform);
			else roots.Remove(gameObject);
			foreach (GameObject item in all)
			{
				foreach (Component component in item._components)
				{
					Forget(component);
				}
				item._destroyed = true;
			}
		}

		private static void DestroyComponent(Component component)
		{
			Behaviour behaviour = component as Behaviour;
			if ((object)behaviour != null)
			{
				Disable(behaviour);
				if (behaviour._awoken) Reflect.CallLifecycle(behaviour, "OnDestroy");
			}
			Forget(component);
			component.gameObject._components.Remove(component);
		}

		private static void Forget(Component component)
		{
			component._destroyed = true;
			MonoBehaviour monoBehaviour = component as MonoBehaviour;
			if ((object)monoBehaviour == null) return;
			Coroutines.StopAll(monoBehaviour);
			Invocations.Cancel(monoBehaviour, null);
		}

		private static void Collect(GameObject gameObject, List<GameObject> all)
		{
			all.Add(gameObject);
			foreach (Transform child in gameObject.transform._children)
			{
				Collect(child.gameObject, all);
			}
		}

		#endregion

		#region Reset

		internal static void Clear()
		{
			foreach (GameObject root in roots.ToArray())
			{
				if (Object.IsAlive(root)) DestroyGameObject(root);
			}
			roots.Clear();
			behaviours.Clear();
			_pendingDestroy.Clear();
			Coroutines.Clear();
			Invocations.Clear();
		}

		#endregion
	}
}
