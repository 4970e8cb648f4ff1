// Stands in for Unity's serializer rules: which fields of a type are serialized.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		private const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, FieldInfo[]> _cache = new Dictionary<Type, FieldInfo[]>();

		internal static readonly Assembly standIn = typeof(Object).Assembly;

		// Public and [SerializeField] fields of the type and its bases, not static, readonly or [NonSerialized].
		internal static FieldInfo[] Of(Type type)
		{
			FieldInfo[] fields;
			if (_cache.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> found = new List<FieldInfo>();
			List<string> names = new List<string>();
			for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
			{
				foreach (FieldInfo field in current.GetFields(declared))
				{
					if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false) || names.Contains(field.Name)) continue;
					if (!field.IsPublic && field.GetCustomAttribute<SerializeFieldAttribute>() == null) continue;
					// Delegates are the only type left out here. A public field of a type Unity
					// cannot serialize, such as a Dictionary or an interface, still counts in this
					// stub, though Unity's serializer skips it.
					if (typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
					names.Add(field.Name);
					found.Add(field);
				}
			}
			fields = found.ToArray();
			_cache[type] = fields;
			return fields;
		}

		internal static FieldInfo Find(Type type, string name)
		{
			foreach (FieldInfo field in Of(type))
			{
				if (field.Name == name) return field;
			}
			return null;
		}

		// A plain class or struct Unity serializes by value: [Serializable], or one of the stand-in's own (UnityEvent, curves).
		internal static bool IsSerializableClass(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return false;
			if (type.IsArray || type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type)) return false;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return false;
			return type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == standIn;
		}

		internal static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static Type ElementType(Type type)
		{
			if (type.IsArray) return type.GetElementType();
			return IsList(type) ? type.GetGenericArguments()[0] : null;
		}

		internal static object NewInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(type, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
