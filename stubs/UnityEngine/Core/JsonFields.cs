// Stands in for Unity's JSON serializer: reads JSON into serialized fields; for view data also "#path" references, Resources paths, children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class JsonFields
	{
		private static readonly JsonDocumentOptions _options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		private static List<Action> _deferred;

		internal static JsonDocument Parse(string json)
		{
			return JsonDocument.Parse(json, _options);
		}

		#region Objects

		// A prefab's view data: its "#path" references are set once every object it names exists.
		internal static void ApplyViewData(GameObject prefab, Component component, JsonElement json)
		{
			List<Action> outer = _deferred;
			_deferred = new List<Action>();
			try
			{
				if ((object)component != null) ApplyFields(component, json, prefab, new Container(prefab));
				else ApplyGameObject(prefab, json, prefab);
				foreach (Action action in _deferred)
				{
					action();
				}
			}
			finally
			{
				_deferred = outer;
			}
		}

		// Sets the fields named in json; root is the prefab for view data (else null: plain JsonUtility).
		internal static void ApplyFields(object target, JsonElement json, GameObject root, Container container)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			Component component = target as Component;
			foreach (JsonProperty property in json.EnumerateObject())
			{
				FieldInfo field = SerializedFields.Find(target.GetType(), property.Name);
				if (field == null && (object)root != null && (object)component != null && ApplyObjectKey(component.gameObject, property, root)) continue;
				if (field == null)
				{
					if ((object)root != null) Debug.LogWarning("View data: " + target.GetType().Name + " has no field " + property.Name);
					continue;
				}
				object current = field.GetValue(target);
				object value = Convert(field.FieldType, current, property.Value, field.Name, root, container);
				PathReference reference = value as PathReference;
				if (reference != null) _deferred.Add(() => field.SetValue(target, Replace(current, field.Name, reference.Resolve())));
				else field.SetValue(target, property.Value.ValueKind == JsonValueKind.String ? Replace(current, field.Name, value) : value);
			}
		}

		internal static void ApplyGameObject(GameObject gameObject, JsonElement json, GameObject root)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			foreach (JsonProperty property in json.EnumerateObject())
			{
				if (!ApplyObjectKey(gameObject, property, root)) Debug.LogWarning("View data: " + gameObject.name + " has no " + property.Name);
			}
		}

		// The keys about the object itself: name, position, children, components.
		private static bool ApplyObjectKey(GameObject gameObject, JsonProperty property, GameObject root)
		{
			JsonElement value = property.Value;
			switch (property.Name)
			{
				case "name":
					gameObject.name = value.GetString();
					return true;
				case "position":
					gameObject.transform.localPosition = (Vector3)Convert(typeof(Vector3), gameObject.transform.localPosition, value, "position", root, null);
					return true;
				case "children":
					foreach (JsonElement item in value.EnumerateArray())
					{
						ApplyGameObject(Child(gameObject, item), item, root);
					}
					return true;
				case "components":
					foreach (JsonProperty entry in value.EnumerateObject())
					{
						Type type = FindType(entry.Name, typeof(Component));
						if (type == null)
						{
							Debug.LogWarning("View data: no component type " + entry.Name);
							continue;
						}
						Component component = gameObject.GetComponent(type) ?? Placeholders.AddComponent(gameObject, type, 0);
						if ((object)component != null) ApplyFields(component, entry.Value, root, new Container(gameObject));
					}
					return true;
			}
			return false;
		}

		private static GameObject Child(GameObject gameObject, JsonElement item)
		{
			JsonElement nameElement;
			string name = item.TryGetProperty("name", out nameElement) ? nameElement.GetString() : "GameObject";
			Transform existing = gameObject.transform.Find(name);
			if ((object)existing != null) return existing.gameObject;
			GameObject child = new GameObject(name, false);
			child.transform.SetParent(gameObject.transform, false);
			return child;
		}

		#endregion

		#region Values

		internal static object Convert(Type type, object current, JsonElement value, string name, GameObject root, Container container)
		{
			if (value.ValueKind == JsonValueKind.Null) return type.IsValueType ? current : null;
			if (type == typeof(string)) return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
			if (type == typeof(bool)) return value.ValueKind == JsonValueKind.Number ? value.GetDouble() != 0 : value.GetBoolean();
			if (type.IsEnum)
			{
				if (value.ValueKind == JsonValueKind.String) return Enum.Parse(type, value.GetString(), true);
				return Enum.ToObject(type, value.GetInt64());
			}
			if (type.IsPrimitive)
			{
				double number = value.ValueKind == JsonValueKind.String ? double.Parse(value.GetString(), CultureInfo.InvariantCulture) : value.GetDouble();
				return System.Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
			}
			if (type.IsValueType) return ConvertStruct(type, current, value, root, container);
			if (type.IsArray || SerializedFields.IsList(type)) return ConvertList(type, current as IList, value, name, root, container);
			if (typeof(Object).IsAssignableFrom(type)) return ConvertObject(type, current as Object, value, name, root, container);
			if (!SerializedFields.IsSerializableClass(type)) return current;
			object instance = current ?? SerializedFields.NewInstance(type);
			ApplyFields(instance, value, root, container == null ? Container.Detached(name) : container.Child(name));
			return instance;
		}

		// Structs (Vector2/3, Color, Quaternion, serializable structs) as JsonUtility writes them, or as an array in field order.
		private static object ConvertStruct(Type type, object current, JsonElement value, GameObject root, Container container)
		{
			object boxed = current ?? Activator.CreateInstance(type);
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			if (value.ValueKind == JsonValueKind.Array)
			{
				int index = 0;
				foreach (JsonElement item in value.EnumerateArray())
				{
					if (index >= fields.Length) break;
					fields[index].SetValue(boxed, Convert(fields[index].FieldType, fields[index].GetValue(boxed), item, fields[index].Name, root, container));
					index++;
				}
				return boxed;
			}
			if (value.ValueKind != JsonValueKind.Object) return boxed;
			foreach (JsonProperty property in value.EnumerateObject())
			{
				FieldInfo field = type.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (field != null) field.SetValue(boxed, Convert(field.FieldType, field.GetValue(boxed), property.Value, field.Name, root, container));
			}
			return boxed;
		}

		// An array's length is its item count; items keep their placeholders, dropped placeholders go.
		private static object ConvertList(Type type, IList current, JsonElement value, string name, GameObject root, Container container)
		{
			if (value.ValueKind != JsonValueKind.Array) return current;
			Type elementType = SerializedFields.ElementType(type);
			int count = value.GetArrayLength();
			IList result = type.IsArray ? (IList)Array.CreateInstance(elementType, count) : (IList)Activator.CreateInstance(type);
			int index = 0;
			foreach (JsonElement item in value.EnumerateArray())
			{
				object existing = current != null && index < current.Count ? current[index] : null;
				object converted = Convert(elementType, existing, item, name + "[" + index + "]", root, container);
				PathReference reference = converted as PathReference;
				if (reference != null)
				{
					int slot = index;
					string slotName = name + "[" + index + "]";
					_deferred.Add(() => result[slot] = Replace(existing, slotName, reference.Resolve()));
					converted = null;
				}
				if (type.IsArray) result[index] = converted;
				else result.Add(converted);
				index++;
			}
			for (int dropped = count; current != null && dropped < current.Count; dropped++)
			{
				Component component = current[dropped] as Component;
				GameObject gameObject = (object)component != null ? component.gameObject : current[dropped] as GameObject;
				// a [Serializable] item's objects are under its own child of the container
				if ((object)gameObject == null && current[dropped] != null && !(current[dropped] is Object) && container != null) gameObject = container.Existing(name + "[" + dropped + "]");
				if ((object)gameObject != null && gameObject.name == name + "[" + dropped + "]") Object.DestroyImmediate(gameObject);
			}
			return result;
		}

		// "#path" refers to an object of the prefab, another string is a Resources path, an object sets the placeholder's fields.
		private static object ConvertObject(Type type, Object current, JsonElement value, string name, GameObject root, Container container)
		{
			if (value.ValueKind == JsonValueKind.String)
			{
				string text = value.GetString();
				if (text.StartsWith("#"))
				{
					if ((object)root == null || _deferred == null) return current;
					return new PathReference(root, text.Substring(1), type);
				}
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return ObjectOf(type, Resources.Load<GameObject>(text));
				return Resources.Load(text, type);
			}
			if (value.ValueKind != JsonValueKind.Object) return current;
			Object target = current;
			if ((object)target == null)
			{
				bool asset = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
				target = (Object)Placeholders.Make(type, name, container ?? Container.Detached(name), 0, asset);
			}
			GameObject gameObject = target as GameObject;
			if ((object)gameObject != null) ApplyGameObject(gameObject, value, root);
			else if (target is Component) ApplyFields(target, value, root, new Container(((Component)target).gameObject));
			else if ((object)target != null) ApplyFields(target, value, root, container);
			return target;
		}

		// A placeholder child that a "#path" or a Resources path replaces goes, as the prefab would not have it.
		private static object Replace(object current, string name, object value)
		{
			Component component = current as Component;
			GameObject placeholder = (object)component != null ? component.gameObject : current as GameObject;
			if ((object)placeholder == null || placeholder.name != name || (object)placeholder.transform.parent == null) return value;
			component = value as Component;
			GameObject kept = (object)component != null ? component.gameObject : value as GameObject;
			for (Transform t = (object)kept != null ? kept.transform : null; (object)t != null; t = t.parent)
			{
				if ((object)t == placeholder.transform) return value;
			}
			Object.DestroyImmediate(placeholder);
			return value;
		}

		private static object ObjectOf(Type type, GameObject gameObject)
		{
			if ((object)gameObject == null) return null;
			if (type == typeof(GameObject) || type == typeof(Object)) return gameObject;
			Component component = gameObject.GetComponent(type);
			if ((object)component == null) Debug.LogWarning("View data: " + gameObject.name + " has no " + type.Name);
			return component;
		}

		#endregion

		#region Types

		// A type by its name (or full name) in the loaded assemblies, of the given kind.
		internal static Type FindType(string name, Type kind)
		{
			Type found;
			string key = kind.Name + ":" + name;
			if (_types.TryGetValue(key, out found)) return found;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type == null || type.IsAbstract || !kind.IsAssignableFrom(type)) continue;
					if (type.Name == name || type.FullName == name)
					{
						found = type;
						break;
					}
				}
				if (found != null) break;
			}
			if (found != null) _types[key] = found;
			return found;
		}

		#endregion
	}
}
