/*
 * Extends NormalPropEntity with private level, score and isHight integer fields.
 */
using System.Dynamic;
using System.Web;

namespace Hope.Client.Common.EntityModel
{
    public class EquipmentPropEntity : NormalPropEntity
    {
        private int level;
        private int score;
        private int isHight;
    }
}
