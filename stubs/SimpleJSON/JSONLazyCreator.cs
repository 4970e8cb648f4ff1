// Stands in for SimpleJSON's JSONLazyCreator: a key that is not there; it reads as empty and joins its parent when assigned.
namespace SimpleJSON
{
	internal class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode _parent;
		private readonly string _key;
		private readonly int _index;
		private JSONNode _node;

		public JSONLazyCreator(JSONNode parent, string key)
		{
			_parent = parent;
			_key = key;
			_index = -1;
		}

		public JSONLazyCreator(JSONNode parent, int index)
		{
			_parent = parent;
			_key = null;
			_index = index;
		}

		#region Creation

		internal override bool isMissing
		{
			get { return _node == null; }
		}

		// Puts the node made for this key into the parent (making the parent first when it is missing too).
		private void Attach(JSONNode node)
		{
			_node = node;
			JSONLazyCreator lazyParent = _parent as JSONLazyCreator;
			JSONNode parent = _parent;
			if (lazyParent != null)
				parent = _key != null ? (JSONNode)lazyParent.AsObject : lazyParent.AsArray;
			if (_key != null)
				parent[_key] = node;
			else
				parent.Add(null, node);
		}

		internal override void Assign(JSONData data)
		{
			if (_node != null)
				_node.Assign(data);
			else
				Attach(data);
		}

		public override JSONArray AsArray
		{
			get
			{
				if (_node == null)
					Attach(new JSONArray());
				return _node as JSONArray;
			}
		}

		public override JSONClass AsObject
		{
			get
			{
				if (_node == null)
					Attach(new JSONClass());
				return _node as JSONClass;
			}
		}

		#endregion

		#region Children

		public override JSONNode this[string key]
		{
			get
			{
				if (_node != null)
					return _node[key];
				return new JSONLazyCreator(this, key);
			}
			set { AsObject[key] = value; }
		}

		public override JSONNode this[int index]
		{
			get
			{
				if (_node != null)
					return _node[index];
				return new JSONLazyCreator(this, index);
			}
			set { AsArray[index] = value; }
		}

		public override int Count
		{
			get { return _node != null ? _node.Count : 0; }
		}

		public override void Add(string key, JSONNode item)
		{
			if (_node != null)
				_node.Add(key, item);
			else if (key != null)
				AsObject.Add(key, item);
			else
				AsArray.Add(key, item);
		}

		#endregion

		#region Values

		public override string Value
		{
			get { return _node != null ? _node.Value : string.Empty; }
			set
			{
				if (_node != null)
					_node.Value = value;
				else
					Attach(new JSONData(value));
			}
		}

		public override string ToString()
		{
			return _node != null ? _node.ToString() : string.Empty;
		}

		#endregion
	}
}
