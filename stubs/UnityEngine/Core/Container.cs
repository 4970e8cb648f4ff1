// Stands in for the object a Unity prefab keeps a [Serializable] field's objects under: made only when needed.
namespace UnityEngine
{
	internal sealed class Container
	{
		private readonly Container _parent;
		private readonly string _name;
		private GameObject _gameObject;

		internal Container(GameObject gameObject)
		{
			_gameObject = gameObject;
		}

		private Container(Container parent, string name)
		{
			_parent = parent;
			_name = name;
		}

		// A lone object outside the scene, for values read into a plain object.
		internal static Container Detached(string name)
		{
			return new Container(null, name);
		}

		internal Container Child(string name)
		{
			return new Container(this, name);
		}

		// Its child of that name, when one is there already.
		internal GameObject Existing(string name)
		{
			GameObject gameObject = _gameObject ?? (_parent == null ? null : _parent.Existing(_name));
			Transform child = (object)gameObject == null ? null : gameObject.transform.Find(name);
			return (object)child == null ? null : child.gameObject;
		}

		internal GameObject Get()
		{
			if ((object)_gameObject != null) return _gameObject;
			_gameObject = new GameObject(_name, false);
			if (_parent != null) _gameObject.transform.SetParent(_parent.Get().transform, false);
			return _gameObject;
		}
	}
}
