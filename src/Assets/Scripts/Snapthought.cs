using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Captures the screen and hands it to the hosting web page as a base64 JPG.
/// </summary>
public class Snapthought : MonoBehaviour
{
	#region Hooks

	private void Start()
	{
		// Tells the hosting page that this component is ready to capture.
		Application.ExternalCall("captureReady");
	}

	private void Update()
	{
	}

	#endregion

	#region Capture

	private void CaptureImage()
	{
		StartCoroutine(DoCaptureImage());
	}

	private IEnumerator DoCaptureImage()
	{
		// Wait until the frame has been rendered.
		yield return new WaitForEndOfFrame();

		// ReadPixels copies from the frame just rendered, which is why the end-of-frame wait must
		// come before it. The texture matches the current screen size.
		Texture2D tex = new Texture2D(Screen.width, Screen.height);
		tex.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		tex.Apply();

		byte[] jpg = tex.EncodeToJPG();
		// Textures created at runtime are not freed automatically, so this one is destroyed once
		// the JPG bytes exist.
		Destroy(tex);
		string jpgString = Convert.ToBase64String(jpg);
		Application.ExternalCall("sendImage", jpgString);
	}

	#endregion
}
