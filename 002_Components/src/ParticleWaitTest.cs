using UnityEngine;
using System.Collections;
using PathologicalGames;

public class ParticleWaitTest : MonoBehaviour
{
	public string particlesPoolName;
	public float spawnInterval = .25f;
	public ParticleSystem particleSystemPrefab;
	
	// Use this for initialization
	IEnumerator Start ()
	{
		// Looked up once, so the pool named particlesPoolName must already exist when Start runs.
		SpawnPool particlesPool = PoolManager.Pools[particlesPoolName];
		ParticleSystem prefab = particleSystemPrefab;
		// Every spawn reuses the prefab's own position and rotation.
		Vector3 prefabXform = particleSystemPrefab.transform.position;
		Quaternion prefabRot = particleSystemPrefab.transform.rotation;
		
		while (true)
		{
			// Wait until it's time to spawn something
			yield return new WaitForSeconds(spawnInterval);
			
			// Spawn a particle emitter instance
			ParticleSystem emitter = particlesPool.Spawn(prefab, prefabXform, prefabRot);
			
			// Wait to despawn the particle until it's done emitting
			while (emitter.IsAlive(true))
			{
				// Polled every 3 seconds; the loop does not go on until this emitter is no longer
				// alive.
				yield return new WaitForSeconds(3);
			}
			
			// Test deferred despawning
			ParticleSystem emitter2 = particlesPool.Spawn(prefab, prefabXform, prefabRot);
			// Despawn is deferred 2 seconds; the matching wait lets it happen before the next
			// spawn.
			particlesPool.Despawn(emitter2.transform, 2);
			yield return new WaitForSeconds(2);
			
			// Test immediately despawning when spawning
			particlesPool.Spawn(prefab, prefabXform, prefabRot);
		}
	}
}
