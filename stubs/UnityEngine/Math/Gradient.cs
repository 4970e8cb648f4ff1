// Stands in for Unity's UnityEngine.Gradient (blended keys, white to white when new, as Unity makes one).
namespace UnityEngine
{
	public class Gradient
	{
		/// <summary>
		/// These are plain arrays, so changing one key changes the gradient at once, while Unity's
		/// colorKeys and alphaKeys return copies that must be assigned back.
		/// </summary>
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		#region Evaluation

		public Color Evaluate(float time)
		{
			Color color = EvaluateColor(time);
			color.a = EvaluateAlpha(time);
			return color;
		}

		private Color EvaluateColor(float time)
		{
			if (colorKeys == null || colorKeys.Length == 0) return Color.white;
			if (time <= colorKeys[0].time) return colorKeys[0].color;
			for (int i = 1; i < colorKeys.Length; i++)
			{
				if (time <= colorKeys[i].time)
				{
					GradientColorKey from = colorKeys[i - 1];
					GradientColorKey to = colorKeys[i];
					float span = to.time - from.time;
					return Color.Lerp(from.color, to.color, span > 0f ? (time - from.time) / span : 1f);
				}
			}
			return colorKeys[colorKeys.Length - 1].color;
		}

		private float EvaluateAlpha(float time)
		{
			if (alphaKeys == null || alphaKeys.Length == 0) return 1f;
			if (time <= alphaKeys[0].time) return alphaKeys[0].alpha;
			for (int i = 1; i < alphaKeys.Length; i++)
			{
				if (time <= alphaKeys[i].time)
				{
					GradientAlphaKey from = alphaKeys[i - 1];
					GradientAlphaKey to = alphaKeys[i];
					float span = to.time - from.time;
					return Mathf.Lerp(from.alpha, to.alpha, span > 0f ? (time - from.time) / span : 1f);
				}
			}
			return alphaKeys[alphaKeys.Length - 1].alpha;
		}

		#endregion
	}
}
