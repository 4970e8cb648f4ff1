// Stands in for Unity's UnityEngine.AnimationCurve (evaluated piecewise linear between its keys).
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		#region Constructors

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		#endregion

		#region Evaluation

		/// <summary>
		/// Keys from the constructor give a straight line here, where Unity's zero tangents ease
		/// between them: keys (0,0) and (2,10) give 2.5 at time 0.5, Unity about 1.56.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe from = keys[i - 1];
					Keyframe to = keys[i];
					float span = to.time - from.time;
					return span > 0f ? from.value + (to.value - from.value) * (time - from.time) / span : to.value;
				}
			}
			return keys[keys.Length - 1].value;
		}

		#endregion
	}
}
