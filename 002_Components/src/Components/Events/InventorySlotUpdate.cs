/*
 * Holds slot and used counts from fields 1 and 2; its Invoke does nothing.
 */
using Hope.Common.Protocol;

namespace Components.Events {
	public class InventorySlotUpdate : EventComponent {
		[NetworkDataMemberAttribute(Code = 1)]
		public byte SlotAmount { get; set; }
		[NetworkDataMemberAttribute(Code = 2)]
		public byte UsedAmount { get; set; }
		public override void Invoke() {
			
		}
	}
}
