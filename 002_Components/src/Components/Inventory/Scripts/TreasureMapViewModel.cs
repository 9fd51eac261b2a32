/*
 * Formats a treasure map prop's location text.
 */
using Hope.Common.Model;
using TMPro;
using UnityEngine;

namespace Components.Inventory.Scripts
{
    public class TreasureMapViewModel : PropViewModel
    {
        public override void OnUpdateModel()
        {
            var m = (TreasureMapEntity)Model;
            // Map A with X 3 and Y 5 gives "A(3,5)".
            CustomContent = m.Map + "(" + m.X + "," + m.Y + ")";
        }
    }
}
