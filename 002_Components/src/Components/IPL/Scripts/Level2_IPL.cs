/*
 * Sets the static instance on Awake. On Start it runs a short coroutine when the patch is ready,
 * or loads scene 0 otherwise; the coroutine only waits a tenth of a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Components.IPL.Scripts
{
    public class Level2_IPL : MonoBehaviour
    {

        public static Level2_IPL Instance;
        
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            if (视图_更新进度.PatchReady)
            {
                StartCoroutine(IPL());
            }
            else
            {
                Debug.LogFormat("patch not ready, will goto scene0");
                SceneManager.LoadSceneAsync(0);
            }
        }
        
        IEnumerator IPL()
        {
            yield return new WaitForSeconds(0.1f);
        }
    }
}
