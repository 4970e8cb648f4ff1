using UnityEngine;

/// <summary>
/// Spawns a list of prefabs when `Awake` or `Start` is called.
/// </summary>
[AddComponentMenu("Utils/Prefab Spawner")]
public class PrefabListSpawner : MonoBehaviour
{
	public enum Mode
	{
		Awake,
		Start,
		Delayed,
		Manual
	}

	#region Editor properties

	// The spawn mode.
	[Tooltip("When to spawn the prefabs.")]
	public Mode mode;

	// The prefabs to spawn.
	[Tooltip("Prefabs to spawn.")]
	public GameObject[] prefabs;

	// The amount of time to wait before spawning prefabs. Only applies when the mode is `Delayed`.
	[Tooltip("DELAYED MODE ONLY! Delay before spawning prefabs.")]
	public float delay;

	// If true, does not activate the spawned prefabs.
	[Tooltip("If true, the spawned prefabs are disabled when spawned.")]
	public bool disableOnSpawn;

	/// <summary>
	/// When false, instances keep the name Instantiate gives them.
	/// </summary>
	[Tooltip("If true, uses the exact name of the prefab.")]
	public bool usePrefabNames = true;

	#endregion

	#region Private properties

	// The time that the prefabs should be spawned.
	private float _spawnTime;

	#endregion

	[Tooltip("If true, draws position in scene.")]
	public bool drawPosition = true;

	#region Hooks

	void OnDrawGizmos()
	{
		if(drawPosition)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, 0.25f);
		}
	}

	private void Awake()
	{
		// Check if the prefabs are to be spawned when Awake is called.
		if(mode == Mode.Delayed)
		{
			// Delayed mode records an absolute time. Update then spawns on the first frame where
			// Time.time reaches it.
			_spawnTime = Time.time + delay;
		}
		else if(mode == PrefabListSpawner.Mode.Awake)
		{
			Spawn();
		}
	}

	private void Start()
	{
		// Check if the prefabs are to be spawned when Start is called.
		if(mode == Mode.Start)
		{
			Spawn();
		}
	}

	private void Update()
	{
		// Checked of the prefabs are to be spawned after a delay.
		if(mode == Mode.Delayed)
		{
			if(Time.time >= _spawnTime)
			{
				Spawn();
			}
		}
	}

	#endregion

	#region Public functions

	// Spawns the prefabs and parents them to this component's game object.
	public void Spawn()
	{
		// A null array spawns nothing and leaves the component in place.
		if(prefabs != null)
		{
			foreach(GameObject prefab in prefabs)
			{
				// Each instance is parented and centred on this object. With disableOnSpawn set,
				// it starts inactive.
				GameObject instance = GameObject.Instantiate(prefab);
				instance.SetActive(!disableOnSpawn);

				if(usePrefabNames) instance.name = prefab.name;

				instance.transform.SetParent(transform);
				instance.transform.localPosition = Vector3.zero;

				// Destroy removes only this component and takes effect at the end of the frame.
				// The loop still spawns every prefab, and Update stops spawning afterwards.
				GameObject.Destroy(this);
			}
		}
	}

	#endregion
}
