/*
 * Serializable short prop type id with required and real int amounts.
 */
namespace Hope.Common.Model
{
    [System.Serializable]
    public class PropRequirementItem
    {
        public short PropTypeId;
        public int RequirementAmount;
        public int RealAmount;
    }
}
