using UnityEngine;
using System.Collections;
using PathologicalGames;

public class ReallySimpleAudioSpawner : MonoBehaviour
{
	public float spawnInterval = 2;
	public AudioSource prefab;
	public AudioSource musicPrefab;
	
	private SpawnPool pool;
			
	void Start()
	{
		// The SpawnPool must be on this same GameObject.
		pool = GetComponent<SpawnPool>();
		StartCoroutine( Spawner() );;
		
		// The music test runs only when a music prefab is assigned.
		if (musicPrefab != null)
			StartCoroutine( MusicSpawner() );
	}
	
	IEnumerator MusicSpawner()
	{
		AudioSource music = pool.Spawn(musicPrefab);
		
		yield return new WaitForSeconds(2);
		
		// Despawning and respawning music tests to ensure ignoreListen resume bug 
		// was fixed for AudioSpawner
		pool.Despawn(music.transform);
		yield return new WaitForSeconds(1);
		// Respawning after the despawn exercises reuse of the same pooled music instance.
		music = pool.Spawn(musicPrefab);
		
		yield return new WaitForSeconds(2);
		music.Stop();
		
		yield return new WaitForSeconds(1);
		music = pool.Spawn(musicPrefab);
		
		yield return new WaitForSeconds(2);
		music.Stop();
	}
	
	IEnumerator Spawner()
	{
		while (true)
		{
			AudioSource audio = pool.Spawn(prefab, transform.position, transform.rotation);
			// Random pitch from 0.7 to 1.4 so repeated spawns sound different.
			audio.pitch = Random.Range(0.7f, 1.4f);
			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
