/*
 * Checks what the game sends to the hosting page. After "captureReady", the next call sends a JPG
 * whose markers are intact and whose frame size equals the screen size. Analytics dispatches one
 * keep-alive at start and one more per interval, with no hits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PageTests : SceneTest
{
	[Fact]
	public void ScreenshotForTheHostingPage()
	{
		int ready = Page.calls.ToList().IndexOf("captureReady");
		Assert.True(ready >= 0);
		Assert.Matches("^sendImage JPG [0-9]+ bytes$", Page.calls[ready + 1]);

		byte[] jpg = Page.lastImage;
		Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, jpg.Take(3).ToArray());
		Assert.Equal(new byte[] { 0xFF, 0xD9 }, jpg.Skip(jpg.Length - 2).ToArray());
		Assert.Equal(new int[] { Screen.width, Screen.height }, JpgSize(jpg));
	}

	[Fact]
	public void AnalyticsKeepAlive()
	{
		GoogleAnalyticsV4 analytics = Game.instance.googleAnalytics;
		Assert.Single(analytics.dispatched);
		Assert.Equal("KeepAlive", analytics.dispatched[0].eventCategory);

		Engine.Run(Game.instance.googleKeepAliveInterval);
		Assert.Equal(2, analytics.dispatched.Count);
		Engine.Run(Game.instance.googleKeepAliveInterval);
		Assert.Equal(3, analytics.dispatched.Count);
		Assert.Empty(analytics.hits);
	}

	// Width and height from the JPG's start-of-frame marker.
	private static int[] JpgSize(byte[] jpg)
	{
		int i = 2;
		while(jpg[i + 1] != 0xC0 && jpg[i + 1] != 0xC2)
		{
			// A segment length is big-endian and counts its own two bytes but not the marker,
			// hence the extra 2: for example, a length of 0x0010 moves i by 18.
			i += 2 + (jpg[i + 2] << 8 | jpg[i + 3]);
		}
		// In a start-of-frame segment, the height is at i+5..6 and the width at i+7..8, so the two
		// are swapped to return width first.
		return new int[] { jpg[i + 7] << 8 | jpg[i + 8], jpg[i + 5] << 8 | jpg[i + 6] };
	}
}
