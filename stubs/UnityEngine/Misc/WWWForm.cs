// Stands in for Unity's UnityEngine.WWWForm: fields sent url-encoded in a POST.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		// Stand-in only: what WWW sends.
		internal List<KeyValuePair<string, string>> fields { get { return _fields; } }
	}
}
