// Stands in for a reference between objects of one Unity prefab: "#path" from the prefab's root, resolved once all its view data is in.
using System;

namespace UnityEngine
{
	internal sealed class PathReference
	{
		private readonly GameObject _root;
		private readonly string _path;
		private readonly Type _type;

		internal PathReference(GameObject root, string path, Type type)
		{
			_root = root;
			_path = path;
			_type = type;
		}

		internal object Resolve()
		{
			Transform found = _path.Length == 0 ? _root.transform : _root.transform.Find(_path);
			if ((object)found == null)
			{
				Debug.LogWarning("View data: no object #" + _path + " in " + _root.name);
				return null;
			}
			if (_type == typeof(GameObject) || _type == typeof(Object)) return found.gameObject;
			Component component = found.GetComponent(_type);
			if ((object)component == null) Debug.LogWarning("View data: #" + _path + " has no " + _type.Name);
			return component;
		}
	}
}
