// Stands in for SimpleJSON's JSONArray: a JSON array, enumerable as its nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> _items = new List<JSONNode>();

		#region Children

		public override JSONNode this[int index]
		{
			get
			{
				if (index < 0 || index >= _items.Count)
					return new JSONLazyCreator(this, index);
				return _items[index];
			}
			set
			{
				JSONNode item = ReferenceEquals(value, null) ? JSONData.Null() : value;
				if (index < 0 || index >= _items.Count)
					_items.Add(item);
				else
					_items[index] = item;
			}
		}

		public override JSONNode this[string key]
		{
			get { throw new InvalidOperationException("A JSON array has no key \"" + key + "\"."); }
			set { throw new InvalidOperationException("A JSON array has no key \"" + key + "\" to set."); }
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		// The key is ignored: arrays only append.
		public override void Add(string key, JSONNode item)
		{
			_items.Add(ReferenceEquals(item, null) ? JSONData.Null() : item);
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Values

		public override string Value
		{
			get { return string.Empty; }
			// Setting Value throws here; SimpleJSON's JSONNode ignores such a set on an array.
			set { throw new InvalidOperationException("A JSON array has no single value to set."); }
		}

		internal override void Assign(JSONData data)
		{
			throw new InvalidOperationException("A JSON array can't take the value " + data + ".");
		}

		#endregion

		#region Write

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append('[');
			for (int i = 0; i < _items.Count; ++i)
			{
				if (i > 0)
					builder.Append(',');
				builder.Append(_items[i].ToString());
			}
			builder.Append(']');
			return builder.ToString();
		}

		#endregion
	}
}
