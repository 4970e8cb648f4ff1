// Stands in for Unity's UnityEngine.TextAsset: a file's text and bytes.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		#region Constructors

		public TextAsset(string text)
		{
			_bytes = new UTF8Encoding(false).GetBytes(text ?? "");
		}

		#endregion

		#region Properties

		public byte[] bytes { get { return _bytes; } }

		// The text without the byte order mark, as Unity gives it.
		public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }

		#endregion
	}
}
