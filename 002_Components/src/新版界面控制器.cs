/*
 * On enable, shows exactly one of two UI roots. It prefers GameManager's settings over the
 * assigned LocalGameSettings, hides both roots, then shows the new root when IsNewVersion() holds
 * and the old root otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class 新版界面控制器 : MonoBehaviour
{
    public LocalGameSettings LocalGameSettings;
    public GameObject 新版UI;
    public GameObject 旧版UI;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        var local = LocalGameSettings;
        if (GameManager.Instance.LocalSettings != null)
        {
            local = GameManager.Instance.LocalSettings;
        }
        // With no settings from either source, both roots keep whatever active state they already
        // had.
        if (local == null) return;

        新版UI.SetActive(false);
        旧版UI.SetActive(false);
        if (local.IsNewVersion())
        {
            新版UI.SetActive(true);
            return;
        }

        旧版UI.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
