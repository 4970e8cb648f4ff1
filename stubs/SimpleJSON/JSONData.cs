// Stands in for SimpleJSON's JSONData: one JSON value (string, number, true/false or null).
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		private string _value;
		private bool _quoted;

		public JSONData(string value)
		{
			_value = value;
			_quoted = value != null;
		}

		private JSONData(string value, bool quoted)
		{
			_value = value;
			_quoted = quoted;
		}

		internal static JSONData Number(string text)
		{
			return new JSONData(text, false);
		}

		internal static JSONData Boolean(bool value)
		{
			return new JSONData(value ? "true" : "false", false);
		}

		internal static JSONData Null()
		{
			return new JSONData(null, false);
		}

		#region Values

		public override string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				_quoted = value != null;
			}
		}

		internal override void Assign(JSONData data)
		{
			_value = data._value;
			_quoted = data._quoted;
		}

		#endregion

		#region Children

		public override JSONNode this[string key]
		{
			get { return null; }
			// Setting by key or index, and Add, throw here; SimpleJSON's JSONNode ignores all
			// three on a value.
			set { throw new System.InvalidOperationException("The JSON value \"" + _value + "\" has no keys to set \"" + key + "\"."); }
		}

		public override JSONNode this[int index]
		{
			get { return null; }
			set { throw new System.InvalidOperationException("The JSON value \"" + _value + "\" has no items to set."); }
		}

		public override void Add(string key, JSONNode item)
		{
			throw new System.InvalidOperationException("The JSON value \"" + _value + "\" can't hold items.");
		}

		#endregion

		#region Write

		public override string ToString()
		{
			if (_value == null)
				return "null";
			// Numbers and booleans are written bare here; SimpleJSON's JSONData writes every value
			// in quotes.
			if (!_quoted)
				return _value;
			return Quote(_value);
		}

		internal static string Quote(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length + 2);
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					default:
						if (c < ' ')
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						else
							builder.Append(c);
						break;
				}
			}
			builder.Append('"');
			return builder.ToString();
		}

		#endregion
	}
}
