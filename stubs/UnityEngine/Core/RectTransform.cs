// Stands in for Unity's UnityEngine.RectTransform: every GameObject's transform; anchored position is the local position (anchors at the centre).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		#region Properties

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta = m_SizeDelta + offset;
				anchoredPosition = anchoredPosition + Scale(offset, m_Pivot);
			}
		}

		public Rect rect
		{
			get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
		}

		#endregion

		private static Vector2 Scale(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x * b.x, a.y * b.y);
		}
	}
}
