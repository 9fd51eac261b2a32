using UnityEngine;
using PathologicalGames;

public class OnSpawnedExample : MonoBehaviour
{
	/// <summary>
	/// OnSpawned and OnDespawned are messages the pool calls on this instance; pool is the
	/// SpawnPool involved.
	/// </summary>
	void OnSpawned(SpawnPool pool)
	{
		Debug.Log(string.Format(
			"OnSpawnedExample | OnSpawned running for '{0}' in pool '{1}'.",
			name, pool.poolName)
			);
	}
	

	void OnDespawned(SpawnPool pool)
	{	
		Debug.Log(string.Format(
			"OnSpawnedExample | OnDespawned unning for '{0}' in pool '{1}'.",
			name, pool.poolName)
			);
	}
}
