/*
 * Bindable state for a team member that trails a leader. It holds display strings and visibility
 * flags, plus a TeamItemBinder attached later through MyBinder. Hide and Show change HideAll and,
 * once a binder exists, toggle its GameObject. StartFollowUp places the member at the leader's
 * binder position and adds a pathfinding destination setter aimed at the leader, so both binders
 * must exist before it runs.
 */
using Peppermint.DataBinding;
using UnityEngine;
using DG.Tweening;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Pathfinding;

namespace Assets.Scripts.视图
{
    public class TeamMemberViewModel : BindableObject
    {
        public ModelObject Meta;

        public MmoItemViewModel LeaderVm;
        string _mmoName;

        public string MmoName
        {
            get
            {
                return _mmoName;
            }
            set
            {
                SetProperty(ref _mmoName, value);
            }
        }

        string _mmoTitle;

        public string MmoTitle
        {
            get
            {
                return _mmoTitle;
            }
            set
            {
                SetProperty(ref _mmoTitle, value);
            }
        }

        string _modelName;

        public string ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                SetProperty(ref _modelName, value);
            }
        }

        public ObjectId Id;
        
        Vector3 _teleportPosition;
        
        public Vector3 TeleportPosition
        {
            get
            {
                return _teleportPosition;
            }
            set
            {
                SetProperty(ref _teleportPosition, value);
            }
        }

        Vector3 _destination;

        public Vector3 Destination
        {
            get
            {
                return _destination;
            }
            set
            {
                SetProperty(ref _destination, value);
            }
        }

        bool _showTitle;

        public bool ShowTitle
        {
            get
            {
                return _showTitle;
            }
            set
            {
                SetProperty(ref _showTitle, value);
            }
        }

        bool _showName;

        public bool ShowName
        {
            get
            {
                return _showName;
            }
            set
            {
                SetProperty(ref _showName, value);
            }
        }

        bool _hideAll;

        public bool HideAll
        {
            get
            {
                return _hideAll;
            }
            set
            {
                SetProperty(ref _hideAll, value);
            }
        }

        /// <summary>
        /// Position in the team; StartFollowUp derives StartMoveDistance from it.
        /// </summary>
        public int Order;

        /// <summary>
        /// Name and title start visible. HideAll starts false and MyBinder null, so visibility
        /// reaches a GameObject only after a binder is attached.
        /// </summary>
        public TeamMemberViewModel(ObjectId id, MmoItemViewModel leaderVm, int order, string modelName, string mmoName, string mmoTitle)
        {
            this.LeaderVm = leaderVm;
            this.ModelName = modelName;
            this.MmoName = mmoName;
            this.ShowName = true;
            this.ShowTitle = true;
            this.Order = order;
            this.MmoTitle = mmoTitle;
            Id = id;
        }

        public TeamItemBinder MyBinder { get; set; }

        /// <summary>
        /// Before a binder exists, only HideAll changes. Nothing in this class reapplies the state
        /// when MyBinder is set later.
        /// </summary>
        public void Hide()
        {
            Debug.LogFormat("hide " + this.MmoName);
            HideAll = true;
            if (MyBinder != null)
            {
                MyBinder.gameObject.SetActive(false);
            }
        }

        public void Show()
        {
            Debug.LogFormat("show " + this.MmoName);
            HideAll = false;
            if (MyBinder != null)
            {
                MyBinder.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// True once MyBinder has been assigned; callers can check it before calling StartFollowUp.
        /// </summary>
        public bool IsBinderReady()
        {
            if (MyBinder == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires both MyBinder and LeaderVm.MyBinder. It writes the leader's current world
        /// position to TeleportPosition, then adds an AIDestinationSetter that targets the leader's
        /// transform with StartMoveDistance set to Order + 1. Order 0 gives 1, and order 2 gives 3.
        /// Each call adds another component.
        /// </summary>
        public void StartFollowUp()
        {
            TeleportPosition = LeaderVm.MyBinder.transform.position;
            var ai = MyBinder.gameObject.AddComponent<AIDestinationSetter>();
            ai.target = LeaderVm.MyBinder.transform;
            ai.StartMoveDistance = this.Order+1;
        }


        ICommand _onReachedTargetCommand;

        public ICommand OnReachedTargetCommand
        {
            get
            {
                return _onReachedTargetCommand;
            }
            set
            {
                SetProperty(ref _onReachedTargetCommand, value);
            }
        }
    }
}
