using UnityEngine;
using PathologicalGames;

public class OnCreatedDelegateExample : MonoBehaviour
{
	public string poolName = "Shapes";

	void Awake()
	{
		// Pool whose creation should trigger RunMe; poolName must match that SpawnPool's name.
		PoolManager.Pools.AddOnCreatedDelegate(poolName, RunMe);
	}

	public void RunMe(SpawnPool pool)
	{
		Debug.Log("OnCreatedDelegateExample RunMe ran for pool " + pool.poolName);
	}
}
