// Stands in for a Unity prefab's inspector values: blank placeholders for the serialized fields nothing set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	internal static class Placeholders
	{
		private const int maxDepth = 8;
		internal const int arrayLength = 12;
		private static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>();
		private static readonly Dictionary<Type, Type[]> _required = new Dictionary<Type, Type[]>();
		// The types being filled, outermost first: a type gets no placeholder of itself inside itself.
		private static readonly List<Type> _chain = new List<Type>();

		#region AddComponent

		internal static Component AddComponent(GameObject gameObject, Type type, int depth)
		{
			if (!Object.IsAlive(gameObject) || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: can't add " + (type == null ? "null" : type.Name) + " to " + gameObject.name);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type)) return gameObject.transform;
			// No DisallowMultipleComponent check is made here; Unity refuses a second such
			// component with an error.
			foreach (Type required in Required(type))
			{
				if ((object)gameObject.GetComponent(required) == null) AddComponent(gameObject, required, depth);
			}
			Component component = (Component)SerializedFields.NewInstance(type);
			component._gameObject = gameObject;
			gameObject._components.Add(component);
			Fill(component, new Container(gameObject), depth);
			Toggle toggle = component as Toggle;
			ToggleGroup group = gameObject.GetComponent<ToggleGroup>();
			// Unity never sets a Toggle's group by itself; here a ToggleGroup on the same object
			// becomes it.
			if ((object)toggle != null && (object)group != null && (object)toggle.group == null) toggle.group = group;
			Behaviour behaviour = component as Behaviour;
			if ((object)behaviour != null && gameObject.isLive) SceneState.Wake(behaviour);
			return component;
		}

		private static Type[] Required(Type type)
		{
			Type[] required;
			if (_required.TryGetValue(type, out required)) return required;
			List<Type> found = new List<Type>();
			foreach (RequireComponentAttribute require in type.GetCustomAttributes<RequireComponentAttribute>(true))
			{
				foreach (Type item in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (item != null) found.Add(item);
				}
			}
			required = found.ToArray();
			_required[type] = required;
			return required;
		}

		#endregion

		#region Filling

		// Fills the null serialized fields of a game component or [Serializable] object; stand-in types are left as they are.
		internal static void Fill(object target, Container container, int depth)
		{
			List<Toggle> toggles = new List<Toggle>();
			ToggleGroup group = null;
			_chain.Add(target.GetType());
			try
			{
				foreach (FieldInfo field in SerializedFields.Of(target.GetType()))
				{
					object value = field.GetValue(target);
					if (value == null && field.DeclaringType.Assembly != SerializedFields.standIn)
					{
						bool asset = field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
						value = Make(field.FieldType, field.Name, container, depth, asset);
						if (value != null) field.SetValue(target, value);
					}
					Collect(value, toggles, ref group);
				}
			}
			finally
			{
				_chain.RemoveAt(_chain.Count - 1);
			}
			Component component = target as Component;
			if ((object)group == null && (object)component != null) group = component.gameObject.GetComponent<ToggleGroup>();
			if ((object)group == null) return;
			foreach (Toggle toggle in toggles)
			{
				if ((object)toggle.group == null) toggle.group = group;
			}
		}

		private static void Collect(object value, List<Toggle> toggles, ref ToggleGroup group)
		{
			Toggle toggle = value as Toggle;
			if ((object)toggle != null) toggles.Add(toggle);
			ToggleGroup foundGroup = value as ToggleGroup;
			if ((object)foundGroup != null && (object)group == null) group = foundGroup;
			IList list = value as IList;
			if (list == null) return;
			foreach (object item in list)
			{
				if (item is Toggle) toggles.Add((Toggle)item);
			}
		}

		// A blank value for a field of that type named name; null when there is none to give.
		// An array of a type being filled is empty (a waypoint's connections), a field of it null.
		internal static object Make(Type type, string name, Container container, int depth, bool asset)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray)
			{
				if (type.GetArrayRank() != 1) return null;
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, _chain.Contains(elementType) ? 0 : arrayLength);
				for (int index = 0; index < array.Length; index++)
				{
					object item = Make(elementType, name + "[" + index + "]", container, depth, asset);
					if (item != null) array.SetValue(item, index);
				}
				return array;
			}
			if (SerializedFields.IsList(type)) return Activator.CreateInstance(type);
			if (_chain.Contains(type)) return null;
			if (type == typeof(GameObject))
			{
				return depth < maxDepth ? new GameObject(name, false) : null;
			}
			if (typeof(Component).IsAssignableFrom(type)) return MakeComponent(type, name, container, depth, asset);
			if (type == typeof(AnimationCurve)) return AnimationCurve.Linear(0f, 0f, 1f, 1f);
			if (typeof(TextAsset).IsAssignableFrom(type)) return null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
				Object blank = (Object)Activator.CreateInstance(type, true);
				blank.name = name;
				return blank;
			}
			if (SerializedFields.IsSerializableClass(type) && !type.IsValueType)
			{
				if (depth >= maxDepth) return null;
				object instance = SerializedFields.NewInstance(type);
				if (type.Assembly != SerializedFields.standIn) Fill(instance, container.Child(name), depth + 1);
				return instance;
			}
			return null;
		}

		private static Component MakeComponent(Type type, string name, Container container, int depth, bool asset)
		{
			if (depth >= maxDepth) return null;
			type = Concrete(type);
			if (type == null) return null;
			GameObject gameObject = new GameObject(name, false);
			if (!asset) gameObject.transform.SetParent(container.Get().transform, false);
			if (typeof(Transform).IsAssignableFrom(type)) return gameObject.transform;
			Component component = AddComponent(gameObject, type, depth + 1);
			// Unity's AddComponent adds no child; here each placeholder Button gets a child object
			// with a Text.
			if (component is Button)
			{
				GameObject text = new GameObject("Text", false);
				text.transform.SetParent(gameObject.transform, false);
				AddComponent(text, typeof(Text), depth + 2);
			}
			return component;
		}

		// An abstract stand-in type (Graphic) gets its first concrete stand-in subtype by name (Image); a game's abstract type none.
		private static Type Concrete(Type type)
		{
			if (!type.IsAbstract) return type;
			Type found;
			if (_concrete.TryGetValue(type, out found)) return found;
			if (type.Assembly == SerializedFields.standIn)
			{
				foreach (Type candidate in type.Assembly.GetTypes())
				{
					if (candidate.IsAbstract || !type.IsAssignableFrom(candidate) || !candidate.IsPublic) continue;
					if (found == null || string.CompareOrdinal(candidate.Name, found.Name) < 0) found = candidate;
				}
			}
			_concrete[type] = found;
			return found;
		}

		#endregion
	}
}
