using Fishlabs;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClientUpdateManager : MonoBehaviour
{
    public static ClientUpdateManager Instance;

    // Start is called before the first frame update
    void Awake()
    {
        // The last instance to run Awake wins; DontDestroyOnLoad keeps it across scene loads.
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
  

    }

    // Update is called once per frame
    void Update()
    {
       
    }

}
