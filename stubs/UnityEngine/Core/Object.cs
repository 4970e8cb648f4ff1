// Stands in for Unity's UnityEngine.Object: names, Instantiate, Destroy, FindObjectsOfType, destroyed objects equal null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextInstanceId;

		private readonly int _instanceId = ++_nextInstanceId;
		private string _name = "";
		internal bool _destroyed;

		#region Properties

		public string name
		{
			get
			{
				// A destroyed object still gives its name here; Unity throws a
				// MissingReferenceException.
				Component component = this as Component;
				if (component != null && (object)component.gameObject != null) return component.gameObject.name;
				return _name;
			}
			set
			{
				Component component = this as Component;
				if (component != null && (object)component.gameObject != null) component.gameObject.name = value;
				else _name = value;
			}
		}

		#endregion

		#region Public methods

		public override string ToString()
		{
			// Gives the short type name; Unity's ToString gives the full one, such as
			// UnityEngine.GameObject.
			return name + " (" + GetType().Name + ")";
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if (other != null && (object)otherObject == null) return false;
			return this == otherObject;
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		#endregion

		#region Static methods

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Instantiate(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Instantiate(original, parent, instantiateInWorldSpace);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, worldPositionStays);
		}

		public static void Destroy(Object obj)
		{
			if (!IsAlive(obj)) return;
			SceneState.DestroyLater(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj)) return;
			SceneState.DestroyNow(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject root in SceneState.roots.ToArray())
			{
				// With T as GameObject this finds nothing, as only components are collected; Unity
				// returns each active GameObject.
				foreach (T item in root.GetComponentsInChildren<T>(false))
				{
					found.Add(item);
				}
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		#endregion

		#region Operators

		internal static bool IsAlive(Object obj)
		{
			return (object)obj != null && !obj._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aAlive = IsAlive(a);
			bool bAlive = IsAlive(b);
			if (!aAlive || !bAlive) return aAlive == bAlive;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return IsAlive(obj);
		}

		#endregion
	}
}
