// Stands in for SimpleJSON's JSONClass: a JSON object whose keys keep their order; a missing key reads as empty.
using System;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		private readonly OrderedDictionary<string, JSONNode> _items = new OrderedDictionary<string, JSONNode>();

		#region Children

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode item;
				if (_items.TryGetValue(key, out item))
					return item;
				return new JSONLazyCreator(this, key);
			}
			set { _items[key] = ReferenceEquals(value, null) ? JSONData.Null() : value; }
		}

		public override JSONNode this[int index]
		{
			get
			{
				if (index < 0 || index >= _items.Count)
					return null;
				return _items.GetAt(index).Value;
			}
			set { _items.SetAt(index, ReferenceEquals(value, null) ? JSONData.Null() : value); }
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		// A null key gets a new unique one, as SimpleJSON does.
		public override void Add(string key, JSONNode item)
		{
			// Only a null key gets a new Guid here; SimpleJSON gives one to an empty key as well.
			this[key ?? Guid.NewGuid().ToString()] = item;
		}

		#endregion

		#region Values

		public override string Value
		{
			get { return string.Empty; }
			// Throws here; SimpleJSON ignores a Value set on an object.
			set { throw new InvalidOperationException("A JSON object has no single value to set."); }
		}

		internal override void Assign(JSONData data)
		{
			throw new InvalidOperationException("A JSON object can't take the value " + data + ".");
		}

		#endregion

		#region Write

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> item in _items)
			{
				if (!first)
					builder.Append(',');
				first = false;
				builder.Append(JSONData.Quote(item.Key)).Append(':').Append(item.Value.ToString());
			}
			builder.Append('}');
			return builder.ToString();
		}

		#endregion
	}
}
