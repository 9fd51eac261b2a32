/*
 * After delay seconds, uses DOTween to fade this object's CanvasGroup to endValue alpha over
 * second seconds. When the fade ends, it removes the view model bound to this object from
 * 视图_属性提升提示. Without a CanvasGroup, the object is destroyed straight away.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class 属性提升自动销毁 : MonoBehaviour
{
    public float second = 0.5f;
    public float endValue = 0.5f;

    public float delay = 0.5f;

    void Awake()
    {
    }

    void Start()
    {
        StartCoroutine(StartFade());
    }

    void OnComplete()
    {
        if (gameObject != null)
        {
            视图_属性提升提示.Remove((视图_属性提升提示.MessageViewModel)GetComponent<Peppermint.DataBinding.DataContext>().Source);
        }
    }

    private IEnumerator StartFade()
    {
        yield return new WaitForSeconds(delay);

        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            Destroy(gameObject);
            yield break;
        }

        group.DOFade(endValue, second).OnComplete(OnComplete);
    }
}
