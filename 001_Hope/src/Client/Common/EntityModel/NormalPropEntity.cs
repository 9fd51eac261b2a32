/*
 * Empty base class from which EquipmentPropEntity derives its prop entity type.
 */
namespace Hope.Client.Common.EntityModel
{
    public class NormalPropEntity
    {
    }
}
