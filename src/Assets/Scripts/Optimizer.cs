using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// Decides the device type and manages providing SD/HD versions of textures.
/// </summary>
public class Optimizer : MonoBehaviour
{
	#region Types

	// How capable the device is, from the least to the most.
	public enum DeviceType
	{
		Low,
		High
	}

	#endregion

	#region Singleton Logic

	// Singleton instance.
	public static Optimizer instance { get; private set; }

	#endregion

	#region Public properties

	// Returns true if HD textures are used.
	public bool isHD { get; private set; }

	// The device type, decided by Optimize().
	public DeviceType deviceType { get; private set; }

	#endregion

	#region Editor

	// The path to all SD  textures. DO NOT add 'Assets/Resources' to the path. This component will remove
	// that from the string. The '/' at the end of the path is optional.
	[SerializeField]
	[Tooltip("Path to top-level SD folder.")]
	private string _sdPath;

	// The path to all HD  textures. DO NOT add 'Assets/Resources' to the path. This component will remove
	// that from the string. The '/' at the end of the path is optional.
	[Tooltip("Path to top-level HD older.")]
	[SerializeField]
	private string _hdPath;

	// The minimum amount of memory the device is required to have to use HD textures.
	[SerializeField]
	[Tooltip("The minimum amount of memory the device is required to have to use HD textures.")]
	private int _hdMemorySize = 768;

	#endregion

	#region Hooks

	/// <summary>
	/// Runs in the editor when inspector values change, so both paths are stored already
	/// normalised; e.g. "Assets/Resources/Textures/SD" becomes "Textures/SD/". ReplaceWithHD
	/// depends on this form when it swaps the SD prefix for the HD one.
	/// </summary>
	private void OnValidate()
	{
		// Correct the SD path.
		if(_sdPath != null && _sdPath.Length > 0)
		{
			// Remove the 'Assets/Resources' from the paths, if it exists.
			_sdPath = _sdPath.Replace("Assets/Resources/", string.Empty);

			// Append a '/' to the end of the path, if it doesn't exist.
			if(_sdPath[_sdPath.Length-1] != '/') _sdPath += '/';
		}

		// Correct the HD path.
		if(_hdPath != null && _hdPath.Length > 0)
		{
			// Remove the 'Assets/Resources' from the paths, if it exists.
			_hdPath = _hdPath.Replace("Assets/Resources/", string.Empty);

			// Append a '/' to the end of the path, if it doesn't exist.
			if(_hdPath[_hdPath.Length-1] != '/') _hdPath += '/';
		}
	}

	private void Awake()
	{
		// Set the singleton instance.
		instance = this;

		// Error checking.
		if(_sdPath == null || _sdPath.Length == 0)
		{
			Debug.LogError("SD path must be set!", gameObject);
		}
		if(_hdPath == null || _hdPath.Length == 0)
		{
			Debug.LogError("HD path must be set!", gameObject);
		}

		// Log the max texture size.
		Debug.Log("[Optimizer] Max Texture Size: " + SystemInfo.maxTextureSize);
		Debug.Log("[Optimizer] System Memory: " + SystemInfo.systemMemorySize);
		// SystemInfo.systemMemorySize is in megabytes, and a device exactly at the threshold still
		// gets SD; e.g. 768 with the default 768 uses SD, 769 uses HD.
		if(SystemInfo.systemMemorySize <= _hdMemorySize)
		{
			isHD = false;
			Debug.Log("Using SD textures.");
		}
		else
		{
			isHD = true;
			Debug.Log("Using HD textures.");
		}
	}

	#endregion

	#region Public functions

	// Decides the device type: high-end when HD textures are used, else low-end.
	public void Optimize()
	{
		// Depends on isHD from Awake, so this only gives a meaningful result once Awake has run.
		deviceType = isHD ? DeviceType.High : DeviceType.Low;

		Debug.Log("[Optimizer] Device type: " + deviceType);
	}

	// Replaces the Image component of the given game object with an HD sprite
	// with the given path.
	public void ReplaceWithHD(Image image, string spritePath)
	{
		// Validate.
		if(spritePath == null || spritePath.Length == 0)
		{
			Debug.LogError("Path must not be null!", gameObject);
			return;
		}

		// Replace the SD path with the HD path.
		string path = spritePath.Replace(_sdPath, _hdPath);

		// Remove the extension, if it exists.
		path = Path.GetDirectoryName(path) + "/" + Path.GetFileNameWithoutExtension(path);

		// Load the HD sprite.
		Sprite sprite = Resources.Load<Sprite>(path);
		// The path is now the HD path with no extension, as Resources.Load expects; e.g.
		// "Textures/SD/ui/button.png" becomes "Textures/HD/ui/button". A sprite that isn't there
		// leaves the image unchanged.
		if(sprite == null) 
		{
			Debug.LogError("Unable to get sprite at path '" + path + "'!", gameObject);
			return;
		}

		// Replace the image.
		image.sprite = null;
		// The image lets go of the old sprite first, so the old texture is no longer referenced by
		// it when unused assets are unloaded.
		Resources.UnloadUnusedAssets();

		image.sprite = sprite;
	}

	#endregion
}
