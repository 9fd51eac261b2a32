/*
 * Loads sprites through Addressables on demand. StartLoadArrow puts the "t2" sprite on Arrow, and
 * StartLoadFireball hands the "avatar" SpriteSet to IconConverter. The handles are kept in fields
 * so the Release methods can free them later, and UnloadUnusedAssets then drops unreferenced
 * assets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class IconLoaderTest : MonoBehaviour
{
    public SpriteRenderer Arrow;
    public SpriteRenderer Fireball;

    private AsyncOperationHandle<Sprite> t1Handler;
    private AsyncOperationHandle<Sprite> t2Handler;
    private AsyncOperationHandle<Peppermint.DataBinding.SpriteSet> avatarHandler;

    // Start is called before the first frame update
    void Start()
    {
        List<string> list = new List<string>();
        list.Add("1");
        list.Add("b");
        // Logs 2, the count of the two strings just added.
        Debug.LogFormat($"{list.Count}");
    }

    public void StartLoadFireball()
    {
        StartCoroutine(LoadAssetFireball());
    }

    public void StartLoadArrow()
    {
        StartCoroutine(LoadAssetArrow());
    }

    private IEnumerator LoadAssetFireball()
    {
        avatarHandler = Addressables.LoadAssetAsync<Peppermint.DataBinding.SpriteSet>("avatar");
        yield return avatarHandler;


        IconConverter.SetSpriteSet(avatarHandler.Result);
    }

    private IEnumerator LoadAssetArrow()
    {
        t2Handler = Addressables.LoadAssetAsync<Sprite>("t2");
        yield return t2Handler;

        Arrow.sprite = t2Handler.Result;
    }

    public void ReleaseT1()
    {
        // IsValid skips a handle that was never loaded or was already released.
        if (avatarHandler.IsValid())
            Addressables.Release(avatarHandler);
    }

    public void ReleaseT2()
    {
        Addressables.Release(t2Handler);
    }

    public void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }
}
