/*
 * Keeps the first AudioManager alive across scene loads; any later copy destroys its own
 * GameObject, so Instance always refers to the first one.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    
    public AudioMixer audioMixer;

    protected void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
