using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // A value of -1 on the placeholder dropdown means no option is picked; the other dropdown
        // is not checked.
        text.text = dropdownWithPlaceholder.value > -1
            ? "Selected values:\n"
                     + dropdownWithoutPlaceholder.value
                     + " - "
                     + dropdownWithPlaceholder.value
            : "Error: Please make a selection";
    }
}
