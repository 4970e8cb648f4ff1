/*
 * Checks device-dependent components in a scene whose optimizer reports an HD, High device. A
 * TextureSwitcher swaps its SD sprite after one step, and DisableIfDeviceType is inactive for High
 * but active for Low. Place builds each component under MidCanvas with its fields set from JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptimizerTests : SceneTest
{
	[Fact]
	public void HdSpritesOnAHighDevice()
	{
		Assert.True(Optimizer.instance.isHD);
		Assert.Equal(Optimizer.DeviceType.High, Optimizer.instance.deviceType);

		GameObject mailbox = Place<TextureSwitcher>("{ \"_spritePath\": \"SD/interior/mailbox/mi_military.png\" }");
		Image image = mailbox.transform.Find("_image").GetComponent<Image>();
		Sprite sd = image.sprite;
		Engine.Step();

		Assert.NotSame(sd, image.sprite);
		Assert.Equal("mi_military", image.sprite.name);
	}

	[Fact]
	public void DisabledUpToItsDeviceType()
	{
		Assert.False(Place<DisableIfDeviceType>("{ \"_deviceType\": \"High\" }").activeSelf);
		Assert.True(Place<DisableIfDeviceType>("{ \"_deviceType\": \"Low\" }").activeSelf);
	}

	// An object of the HUD carrying the component with its inspector values, as a prefab would place it.
	private static GameObject Place<T>(string values) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The object is kept inactive while the component is added and overwritten, so the
		// component's Awake and OnEnable only run on reactivation, and by then they see the JSON
		// values.
		go.SetActive(false);
		go.transform.SetParent(GameObject.Find("MidCanvas").transform, false);
		JsonUtility.FromJsonOverwrite(values, go.AddComponent<T>());
		go.SetActive(true);
		return go;
	}
}
