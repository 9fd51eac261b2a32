/*
 * On start, keeps the device screen from sleeping and stops all sounds that are playing; callback
 * only logs the string it receives.
 */
using Doozy.Engine.Soundy;
using Peppermint.DataBinding;
using UnityEngine;

public class Level0_IPL : BindableMonoBehaviour
{
    void Start()
    {

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SoundyManager.StopAllSounds();
    }

    private void callback(string resultStr)
    {
        Debug.LogFormat("result string = {0}", resultStr);
    } 
}
