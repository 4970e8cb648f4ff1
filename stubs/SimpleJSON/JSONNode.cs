// Stands in for SimpleJSON's JSONNode: the base of every JSON value, with parse, write and the As* readers.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		#region Children

		public abstract JSONNode this[string key] { get; set; }

		public abstract JSONNode this[int index] { get; set; }

		public virtual int Count
		{
			get { return 0; }
		}

		public abstract void Add(string key, JSONNode item);

		#endregion

		#region Values

		public abstract string Value { get; set; }

		public int AsInt
		{
			get
			{
				int result;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
					return result;
				double number;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					return (int)number;
				return 0;
			}
			set { Assign(JSONData.Number(value.ToString(CultureInfo.InvariantCulture))); }
		}

		public float AsFloat
		{
			get
			{
				float result;
				if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
					return result;
				return 0f;
			}
			set
			{
				if (float.IsNaN(value) || float.IsInfinity(value))
					Assign(new JSONData(value.ToString(CultureInfo.InvariantCulture)));
				else
					Assign(JSONData.Number(value.ToString("R", CultureInfo.InvariantCulture)));
			}
		}

		public bool AsBool
		{
			get
			{
				bool result;
				if (bool.TryParse(Value, out result))
					return result;
				return !string.IsNullOrEmpty(Value);
			}
			set { Assign(JSONData.Boolean(value)); }
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public virtual JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		// Takes the value of a JSONData (an As* setter); only values and missing keys can.
		internal abstract void Assign(JSONData data);

		// True for a key that is not there (yet).
		internal virtual bool isMissing
		{
			get { return false; }
		}

		#endregion

		#region Parse and write

		public static JSONNode Parse(string json)
		{
			return JSONParser.Parse(json);
		}

		// The JSON text of this node.
		public abstract override string ToString();

		#endregion

		#region Conversions and comparison

		public static implicit operator JSONNode(string value)
		{
			return new JSONData(value);
		}

		public static implicit operator string(JSONNode node)
		{
			return ReferenceEquals(node, null) ? null : node.Value;
		}

		// A missing key and a JSON null equal null; otherwise the value is compared with the string.
		public static bool operator ==(JSONNode node, string value)
		{
			if (ReferenceEquals(node, null))
				return value == null;
			if (value == null)
				return node.isMissing || (node is JSONData && node.Value == null);
			return node.Value == value;
		}

		public static bool operator !=(JSONNode node, string value)
		{
			return !(node == value);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		#endregion
	}
}
