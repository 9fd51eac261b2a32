using UnityEngine;
using PathologicalGames;

// Simple class to demonstrate how to use the onTransitionStart and onTransitionComplete events
public class RoomsEventsExample : MonoBehaviour
{			
	/// <summary>
	/// Meant for onTransitionStart; the current room comes first, then the previous one.
	/// </summary>
	public void StartedRoomTransition(int currentRoom, int previousRoom)
	{
		Debug.Log(string.Format("Started Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
	}
	
	/// <summary>
	/// Meant for onTransitionComplete, with the same argument order.
	/// </summary>
	public void FinishedRoomTransition(int currentRoom, int previousRoom)
	{
		Debug.Log(string.Format("Finished Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
	}
}
