using UnityEngine;

public class SystemSettingViewModel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void SetFrameRate(int rate)
    {
        // Unity ignores this value on some platforms while vSync is on; -1 selects the platform
        // default.
        Application.targetFrameRate = rate;
    }
    
}
