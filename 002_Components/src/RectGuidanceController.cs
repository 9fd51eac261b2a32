using UnityEngine;

/// <summary>
/// 新手指引聚焦框: the tutorial overlay that GuideManager drives. SetTarget keeps the button to
/// point at, lays the Highlight frame over it every frame and shows the guide text through
/// 新手指引.Message in TextContainer, which GuideManager anchors at the top, middle or bottom.
/// ClearTaget hides both again.
/// </summary>
public class RectGuidanceController : MonoBehaviour
{
    public static RectGuidanceController Instance;

    /// <summary>
    /// Panel holding the guide text; its anchors and pivot are set by GuideManager.
    /// </summary>
    public RectTransform TextContainer;

    /// <summary>
    /// Frame laid over the target button.
    /// </summary>
    public RectTransform Highlight;

    public RectTransform Target { get; private set; }

    void Awake()
    {
        Instance = this;
        ClearTaget();
    }

    public void SetTarget(RectTransform target, string message)
    {
        Target = target;
        if (新手指引.Instance != null)
        {
            新手指引.Instance.Message = message;
        }
        Show(true);
        FollowTarget();
    }

    public void ClearTaget()
    {
        Target = null;
        if (新手指引.Instance != null)
        {
            新手指引.Instance.Message = "";
        }
        Show(false);
    }

    // The target may scroll or animate, so the frame follows it after each frame's layout.
    void LateUpdate()
    {
        FollowTarget();
    }

    void FollowTarget()
    {
        if (Target == null || Highlight == null)
            return;
        Highlight.pivot = Target.pivot;
        Highlight.position = Target.position;
        Highlight.sizeDelta = Target.rect.size;
    }

    void Show(bool visible)
    {
        if (TextContainer != null)
            TextContainer.gameObject.SetActive(visible);
        if (Highlight != null)
            Highlight.gameObject.SetActive(visible);
    }
}
