using UnityEngine;

/// <summary>
/// Stop settings for each waypoint; StopProbability is a chance from 0 to 1.
/// </summary>
public class PatrolWaypoint : MonoBehaviour {

	public float StopProbability = 0.5f; // probability to stop in a way point
	public float StopDuration = 3f; // stop duration
	public float StopDurationVariation = 2f; // max stop duration variation
}
