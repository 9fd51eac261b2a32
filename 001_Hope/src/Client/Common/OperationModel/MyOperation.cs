using Hope.Client.Common.EntityModel;

namespace Hope.Client.Common.OperationModel
{
    public class MyOperation2
    {
        public void Test()
        {
        }
    }

    /// <summary>
    /// Plain carrier of four point values with no validation. Any int, including negatives, is
    /// accepted.
    /// </summary>
    public class PlayerPointInfo 
    {
        /// <summary>
        /// 生命
        /// </summary>
        public int Hp { get; set; }
        /// <summary>
        /// 法力
        /// </summary>
        public int Mp { get; set; }
        /// <summary>
        /// 速度
        /// </summary>
        public int Ap { get; set; }
        /// <summary>
        /// 体力
        /// </summary>
        public int Sp { get; set; }
    }
}
