/*
 * Pairs a MmoItemViewModel with a byte Order and holds only the two values given to the
 * constructor.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

namespace Assets.Scripts.视图
{
    /// <summary>
    /// MmoItemViewModel跟随者
    /// </summary>
    public class MmoItemViewModelFollower
    {
        public MmoItemViewModel ViewModel;
        public byte Order;

        public MmoItemViewModelFollower(MmoItemViewModel vm, byte order)
        {
            this.ViewModel = vm;
            this.Order = order;
        }
    }
}
