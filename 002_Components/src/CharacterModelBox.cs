/*
 * Groups a character's head and foot transforms, its model, its foot trigger and the skinned mesh
 * renderers collected from its children on Awake.
 */
using UnityEngine;

public class CharacterModelBox : MonoBehaviour
{
    public Transform Header;
    public Transform Footer;
    public CharacterModel Model;
    public FooterTrigger FooterTrigger;
    public SkinnedMeshRenderer[] MeshRenderers;

    private void Awake()
    {
        MeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
    }
}
