/*
 * Each frame moves the name label to this object's screen position, after rounding the world
 * position to two decimals.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public class ClampText : MonoBehaviour
{
    public Text nameLable;
    public Image image;
    public CinemachineVirtualCamera cvc;

    private void Awake()
    {
    }

    private void Update()
    {
        Vector3 newPos = transform.position;
        // Example: x 1.23456 becomes 123.456, rounds to 123, then 1.23.
        newPos.x = Mathf.Round(newPos.x * 100) / 100;
        newPos.y = Mathf.Round(newPos.y * 100) / 100;
        newPos.z = Mathf.Round(newPos.z * 100) / 100;
        var worldToScreenPoint = Camera.main.WorldToScreenPoint(newPos);
        worldToScreenPoint.z = 50;
        nameLable.transform.position = worldToScreenPoint;
    }
}
