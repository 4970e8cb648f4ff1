// Stands in for Unity's Instantiate: clones a hierarchy, its serialized values, references inside it pointing at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		#region Instantiate

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceObject = original as GameObject;
			Component sourceComponent = original as Component;
			if ((object)sourceObject == null && (object)sourceComponent == null)
			{
				Object copy = (Object)CopyValue(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = sourceObject ?? sourceComponent.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneHierarchy(source, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			}
			clone.name = source.name + "(Clone)";
			if ((object)parent != null) clone.transform.SetParent(parent, worldPositionStays);
			else
			{
				SceneState.JoinScene(clone);
				SceneState.roots.Add(clone);
				SceneState.Activate(clone);
			}
			return (Object)map[original];
		}

		private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component component in source._components)
			{
				if (component is Transform || component._destroyed) continue;
				Component copyComponent = (Component)SerializedFields.NewInstance(component.GetType());
				copyComponent._gameObject = copy;
				copy._components.Add(copyComponent);
				map[component] = copyComponent;
			}
			foreach (Transform child in source.transform._children)
			{
				if (child.gameObject._destroyed) continue;
				GameObject childCopy = CloneHierarchy(child.gameObject, map);
				childCopy.transform._parent = copy.transform;
				copy.transform._children.Add(childCopy.transform);
			}
			return copy;
		}

		#endregion

		#region Values

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach (FieldInfo field in FieldsOf(source.GetType()))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), map, false));
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map, bool cloneObject)
		{
			// A null stays null here; Unity's serializer gives a null field of a [Serializable]
			// class type a new instance when cloning.
			if (value == null) return null;
			Type type = value.GetType();
			Object obj = value as Object;
			if ((object)obj != null && !cloneObject)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string) return value;
			object known;
			if (map.TryGetValue(value, out known)) return known;
			Array array = value as Array;
			if (array != null)
			{
				Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int index = 0; index < array.Length; index++)
				{
					arrayCopy.SetValue(CopyValue(array.GetValue(index), map, false), index);
				}
				return arrayCopy;
			}
			if (SerializedFields.IsList(type))
			{
				IList listCopy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					listCopy.Add(CopyValue(item, map, false));
				}
				return listCopy;
			}
			object copy = SerializedFields.NewInstance(type);
			// Mapping the copy lets two fields that share one plain object share one copy; Unity,
			// without SerializeReference, gives each field its own.
			map[value] = copy;
			CopyFields(value, copy, map);
			return copy;
		}

		// The serialized fields; for the stand-in's own types also their private state of plain, object, array and list types.
		private static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (_fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> found = new List<FieldInfo>(SerializedFields.Of(type));
			for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
			{
				if (current.Assembly != SerializedFields.standIn || IsCore(current)) continue;
				foreach (FieldInfo field in current.GetFields(declared))
				{
					if (!found.Contains(field) && !field.IsLiteral && !field.IsInitOnly && IsPlainState(field.FieldType)) found.Add(field);
				}
			}
			fields = found.ToArray();
			_fields[type] = fields;
			return fields;
		}

		private static bool IsCore(Type type)
		{
			return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
				|| type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(GameObject);
		}

		private static bool IsPlainState(Type type)
		{
			Type elementType = SerializedFields.ElementType(type);
			if (elementType != null) return IsPlainState(elementType);
			if (typeof(Delegate).IsAssignableFrom(type)) return false;
			return type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| SerializedFields.IsSerializableClass(type);
		}

		#endregion
	}
}
