using Assets.Scripts.视图;
using Hope.Common.Code;
using Hope.Common.Model;
using Pathfinding;
using UnityEngine;

namespace Components.Mmo.Scripts
{
    /// <summary>
    /// 设置AI的目标，使用你在编辑器中选择的变换的position属性
    /// 这是一个非常简单的脚本，您可能需要针对自己的特定游戏扩展它。 它是为了帮助你开始使用AI寻路，它曾经是一个更加方便的脚本，但是由于非常严格的程序 - 遵守，我已经决定这个版本是更好的长期选择。
    /// </summary>
    [UniqueComponent(tag = "ai.destination")]
    [HelpURL("http://arongranberg.com/astar/docs/class_pathfinding_1_1_a_i_destination_setter.php")]
    public class MmoDestinationSetter : VersionedMonoBehaviour
    {
        /// <summary>目标随机点</summary>
        public Transform target;


        /// <summary>
        /// The ai is sent to the target only when the target is farther away than this. For 1 ≤
        /// distance ≤ 5, the current movement state is left as it is.
        /// </summary>
        public float StartMoveDistance = 5;

        protected override void Awake()
        {
            base.Awake();
            _mmoPath = GetComponent<Components.Player.Scripts.MmoPath>();
        }

        /// <summary>
        /// Together with StartMoveDistance, this sets the gap kept from the target: 5 − 2 = 3
        /// units.
        /// </summary>
        public float TestB = 2;

        public IAstarAI ai;

        public Vector3 TP;

        Components.Player.Scripts.MmoPath _mmoPath;
        bool mmoPathReady = false;
        private void OnEnable()
        {
            ai = GetComponent<IAstarAI>();
            // Update the destination right before searching for a path as well.
            // This is enough in theory, but this script will also update the destination every
            // frame as the destination is used for debugging and may be used for other things by other
            // scripts as well. So it makes sense that it is up to date every frame.
            if (ai != null) ai.onSearchPath += Update;
        }

        void OnDisable()
        {
            if (ai != null) ai.onSearchPath -= Update;
        }
        /// <summary>
        /// 即使角色没有移动loop_mov3也会被播放
        /// 还会造成下面的move被关闭
        /// </summary>
        void Update()
        {
            if (!mmoPathReady)
            {
                if (_mmoPath != null)
                {
                    mmoPathReady = true;
                }
            }
            if (target != null && ai != null)
            {
                var newPos1 = this.transform.localPosition;
                var newPos2 = target.localPosition;
                var newDistance = Vector3.Distance(newPos1, newPos2);
                var v1 = (newPos1 - newPos2).normalized;
                // The destination lies on the line to the target, StartMoveDistance − TestB short
                // of it. For example, at distance 8 it moves 8 − 3 = 5 units and stops 3 units
                // away.
                var newPos3 = newPos1 - (newDistance - (StartMoveDistance - TestB)) * v1;

                if (newDistance > StartMoveDistance)
                {
                    //开始移动
                    ai.isStopped = false;
                    ai.canSearch = true;
                    ai.canMove = true;
                    ai.destination = newPos3;
                    return;
                }

                // Below 1 unit everything is stopped. The flags are set only once, while the ai is
                // still running.
                if (newDistance < 1)
                {
                    if (!ai.isStopped)
                    {
                        ai.isStopped = true;
                        ai.canSearch = false; //安卓出错
                        ai.canMove = false;
                    }
                    // The path walker's StopMove is called only after the component has been
                    // found.
                    if (mmoPathReady)
                    {
                        if (_mmoPath.IsWalking)
                        {
                            //停止移动
                            _mmoPath.StopMove();
                        }
                    }
                }
            }
        }
    }
}
