using System;

namespace Utils
{
	/// <summary>
	/// A range of whole numbers, set in the editor.
	/// </summary>
	[Serializable]
	public class MinMaxInt
	{
		#region Editor properties

		public int min;
		public int max;

		#endregion

		#region Public properties

		// A random value from min to max, both included.
		public int random
		{
			get { return UnityEngine.Random.Range(min, max + 1); }
		}

		#endregion
	}
}
