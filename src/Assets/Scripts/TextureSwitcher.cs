using UnityEngine;
using UnityEngine.UI;

// Requires the Image component.
[RequireComponent(typeof(Image))]
public class TextureSwitcher : MonoBehaviour
{
	#region Editor

	// The Image component.
	[SerializeField]
	private Image _image;

	// The sprite path for the SD texture. The associated HD texture must be in `hd` directory
	// and have the same path.
	// E.g.:
	// SD path: SD/interior/mailbox/mi_military
	// HD path: HD/interior/mailbox/mi_military
	[SerializeField]
	private string _spritePath;

	#endregion

	#region Public properties

	// The sprite image path.
	public string spritePath
	{
		get { return _spritePath; }
		// The HD swap happens once, in Start. Changing the path afterwards does not reload the
		// sprite.
		set { _spritePath = value; }
	}

	public string previousSpritename { get; set; }

	#endregion

	#region Hooks

	private void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset. It fills _image
		// from the required Image.
		_image = GetComponent<Image>();
	}

	private void Start()
	{
		// Error checking.
		if(Optimizer.instance == null)
		{
			// On either error, the current sprite is left unchanged.
			Debug.LogError("An object with the Optimizer script must exist!", gameObject);
			return;
		}
		if(_spritePath == null || _spritePath.Length == 0)
		{
			Debug.LogError("Invalid sprite path! Did you update the sprite path?", gameObject);
			return;
		}

		// If this is not a high-end device then don't bother modifying the texture.
		if(Optimizer.instance.deviceType != Optimizer.DeviceType.High)
			return;

		// Replace the sprite with the HD sprite.
		Optimizer.instance.ReplaceWithHD(_image, _spritePath);
	}

	#endregion
}
