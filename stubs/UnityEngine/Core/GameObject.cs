// Stands in for Unity's UnityEngine.GameObject: components, activation, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _inScene;
		internal bool _activeSelf = true;
		private readonly RectTransform _transform;

		#region Constructors

		public GameObject() : this("New Game Object", true)
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		// An object outside the scene (a prefab asset or a part of one) when inScene is false.
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			// Every object gets a RectTransform here; in Unity a new GameObject has a plain
			// Transform, and only UI objects get a RectTransform.
			_transform = new RectTransform();
			_transform._gameObject = this;
			_components.Add(_transform);
			_inScene = inScene;
			if (inScene) SceneState.roots.Add(this);
		}

		#endregion

		#region Properties

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || _destroyed) return false;
				Transform parent = _transform.parent;
				return (object)parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		// Active in the scene: gets lifecycle calls, Updates and coroutines.
		internal bool isLive { get { return _inScene && activeInHierarchy; } }

		#endregion

		#region Activation

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool wasLive = isLive;
			_activeSelf = value;
			SceneState.HandleLiveChange(this, wasLive);
		}

		#endregion

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Placeholders.AddComponent(this, componentType, 0);
		}

		public T GetComponent<T>()
		{
			foreach (Component component in _components)
			{
				if (component is T && !component._destroyed) return (T)(object)component;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in _components)
			{
				if (type.IsInstanceOfType(component) && !component._destroyed) return component;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in _components)
			{
				if (component is T && !component._destroyed) found.Add((T)(object)component);
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		private static void CollectInChildren<T>(GameObject gameObject, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) return;
			foreach (Component component in gameObject._components)
			{
				if (component is T && !component._destroyed) found.Add((T)(object)component);
			}
			foreach (Transform child in gameObject._transform._children.ToArray())
			{
				CollectInChildren(child.gameObject, includeInactive, found);
			}
		}

		#endregion

		#region Messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		public void SendMessage(string methodName, object value)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component component in _components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if ((object)behaviour == null || behaviour._destroyed) continue;
				MethodInfo method = Reflect.FindMethod(behaviour.GetType(), methodName);
				if (method == null) continue;
				received = true;
				object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
				Reflect.Call(behaviour, method, args);
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		#endregion

		#region Static methods

		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			GameObject found = FindActive(parts[0]);
			if ((object)found == null || parts.Length == 1) return found;
			Transform child = found.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
			return (object)child != null && child.gameObject.activeInHierarchy ? child.gameObject : null;
		}

		// An active scene object of that name: the scene roots first, then any object in the scene.
		internal static GameObject FindActive(string name)
		{
			foreach (GameObject root in SceneState.roots.ToArray())
			{
				if (root.name == name && root.activeInHierarchy) return root;
			}
			foreach (GameObject root in SceneState.roots.ToArray())
			{
				GameObject found = FindActiveBelow(root, name);
				if ((object)found != null) return found;
			}
			return null;
		}

		private static GameObject FindActiveBelow(GameObject gameObject, string name)
		{
			if (!gameObject.activeInHierarchy) return null;
			if (gameObject.name == name) return gameObject;
			foreach (Transform child in gameObject._transform._children.ToArray())
			{
				GameObject found = FindActiveBelow(child.gameObject, name);
				if ((object)found != null) return found;
			}
			return null;
		}

		#endregion
	}
}
