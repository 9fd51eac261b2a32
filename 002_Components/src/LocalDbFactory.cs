/*
 * Its only member is an empty static constructor, so it adds no behaviour.
 */
using UnityEngine;

public class LocalDbFactory : MonoBehaviour
{
    static LocalDbFactory()
    {
    }
}
