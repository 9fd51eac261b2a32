/*
 * Moves a GameObject so the chosen pivot point lands on the destination, keeping the root's offset
 * from that pivot unchanged.
 */
using UnityEngine;

namespace PELRORIO
{
    public static class ObjectHierarchySnap
    {
        public static void Snap(GameObject root, Vector3 pivotPoint, Vector3 destPoint )
        {
           

            var transform = root.transform;
            
            var deltaPosition = transform.position - pivotPoint;

            transform.position = destPoint + deltaPosition;
        }
    }
}
