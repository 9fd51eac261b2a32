using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component currently does nothing.
/// </summary>
public class LevelStateViewModel : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
