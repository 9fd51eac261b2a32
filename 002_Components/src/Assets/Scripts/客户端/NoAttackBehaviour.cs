/*
 * Skips the attack step: PreAction marks it done at once, so Play continues immediately.
 */
using Animancer;
using Assets.Scripts.视图;

namespace Assets.Scripts.客户端
{
    public class NoAttackBehaviour : BattleSingleUnitBehaviour
    {

        public override void PreAction()
        {
            SetPreActionDone();
        }
    }
}
