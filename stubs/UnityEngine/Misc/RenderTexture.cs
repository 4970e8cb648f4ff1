// Stands in for Unity's UnityEngine.RenderTexture: a render target's size (nothing is drawn here).
namespace UnityEngine
{
	public class RenderTexture : Object
	{
		public static RenderTexture active;

		public int width;
		public int height;
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}
}
