using Assets.Scripts.视图;
using Hope.Common.Meta.Model;
using MongoDB.Bson;

namespace Assets.Scripts
{
    /// <summary>
    /// 界面状态: what the player last selected, kept for the views opened from that selection.
    /// </summary>
    public static class UiState
    {
        public static AnimalItemViewModel SelectedAnimal;
        public static AnimalSpellViewModel SelectedAnimalSpell;
        public static EquipmentObject SelectedPlayerEquipment;
        public static EquipmentObject SelectedAnimalEquipment;
        public static ObjectId SelectedPropId;
    }
}
