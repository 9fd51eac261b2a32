/*
 * Replaces every ordinary space in the sibling UI Text with a non-breaking space whenever its
 * vertices are marked dirty, so line wrapping does not split at those spaces.
 */
using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NonBreakingSpaceTextComponent : MonoBehaviour
{
    protected Text text;
    public static readonly string no_breaking_space = "\u00A0";

    private void Awake()
    {
        text = GetComponent<Text>();
        text.RegisterDirtyVerticesCallback(this.OnTextChange);
    }

    public void OnTextChange()
    {
        // The check stops the loop. Assigning text marks the vertices dirty again, and on that
        // second pass no space remains, so nothing is reassigned.
        if (text.text.Contains(" "))
        {
            text.text = text.text.Replace(" ", NonBreakingSpaceTextComponent.no_breaking_space);
        }
    }
}
