using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// Helpers for mounting prefabs, walking hierarchies and parsing data.
	/// </summary>
	public static class Util
	{
		#region Mounting

		// Makes a copy of the prefab component under the parent and returns the copy's component.
		public static T Mount<T>(T prefab, Transform parent) where T : Component
		{
			GameObject instance = Mount(prefab.gameObject, parent);
			return instance.GetComponent<T>();
		}

		// Makes a copy of the prefab under the parent, named as the prefab.
		public static GameObject Mount(GameObject prefab, Transform parent)
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab, parent, false);
			instance.name = prefab.name;
			return instance;
		}

		#endregion

		#region Hierarchy

		// Enables or disables every component of the given type on the object and its children.
		public static void ToggleComponents<T>(GameObject gameObject, bool enabled) where T : Behaviour
		{
			foreach(T component in gameObject.GetComponentsInChildren<T>(true))
			{
				component.enabled = enabled;
			}
		}

		// Returns the first child (at any depth) with the given name, or null.
		public static Transform FindChildRecursively(Transform parent, string name)
		{
			foreach(Transform child in parent)
			{
				if(child.name == name)
				{
					return child;
				}

				Transform found = FindChildRecursively(child, name);
				if(found != null)
				{
					return found;
				}
			}

			return null;
		}

		#endregion

		#region Collections

		// Shuffles the list in place.
		public static void ShuffleList<T>(List<T> list)
		{
			for(int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}

		#endregion

		#region Parsing

		// Parses the string (surrounding white space ignored) as a value of the enum.
		public static T ParseEnum<T>(this string value) where T : struct
		{
			return (T)Enum.Parse(typeof(T), value.Trim());
		}

		#endregion
	}
}
