// Stands in for Unity's UnityEngine.Texture2D: blank RGBA pixels, really encoded to PNG/JPG (StbImageWriteSharp).
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		private readonly int _width;
		private readonly int _height;
		private readonly byte[] _pixels;

		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
			_pixels = new byte[width * height * 4];
		}

		#region Properties

		public int width { get { return _width; } }
		public int height { get { return _height; } }

		#endregion

		#region Pixels

		// Reads from RenderTexture.active or the screen; nothing is drawn here, so the pixels stay blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int columns = System.Math.Min((int)source.width, _width - destX);
			int rows = System.Math.Min((int)source.height, _height - destY);
			for (int y = 0; y < rows; y++)
			{
				System.Array.Clear(_pixels, ((destY + y) * _width + destX) * 4, columns * 4);
			}
		}

		public void Apply()
		{
			// Unity uploads the pixels to the graphics card here; there is none, the pixels are already what encoding reads.
		}

		#endregion

		#region Encoding

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(_pixels, _width, _height, ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WriteJpg(_pixels, _width, _height, ColorComponents.RedGreenBlueAlpha, stream, quality);
				return stream.ToArray();
			}
		}

		#endregion
	}
}
