/*
 * Three reward descriptors, each of which draws a random amount between Min and Max. Every call
 * seeds a new Random from the hash of a fresh Guid.
 */
using System;

namespace Hope.Common.Meta.Model
{
    [Serializable]
    public class RandomPropItem
    {
        public PropObject Prop;
        public int Weight;
        public int Min;
        public int Max;

        public RandomPropItem(PropObject prop, int weight, int min, int max)
        {
            this.Prop = prop;
            this.Weight = weight;
            this.Min = min;
            this.Max = max;
        }


        public int GetRandomAmount()
        {
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            // Random.Next excludes its upper bound, so Min 1 and Max 3 give 1 or 2. Min equal to
            // Max returns Min, and Min above Max throws.
            return rnd.Next(Min, Max);
        }
    }

    /// <summary>
    /// 抽取道具的绝对分配权重
    /// </summary>
    public class WeightPropItem
    {
        public PropObject Prop;
        public int WeightStart;
        public int WeightEnd;
        public int Min;
        public int Max;

        public WeightPropItem(PropObject prop, int weightStart, int weightEnd, int min, int max)
        {
            this.Prop = prop;
            this.WeightStart = weightStart;
            this.WeightEnd = weightEnd;
            this.Min = min;
            this.Max = max;
        }

        /// <summary>
        /// 获取随机的数量
        /// </summary>
        /// <returns></returns>
        public int GetRandomAmount()
        {
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            // Adding 1 to Max makes the bound inclusive here, so Min 1 and Max 3 give 1, 2 or 3.
            return rnd.Next(Min, Max + 1);
        }
    }

    public class RandomCurrencyItem
    {
        public Code.CurrencyTypeCode CurrencyType;
        public int Min;
        public int Max;

        public int GetRandomAmount()
        {
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            // Uses the same exclusive upper bound as RandomPropItem.GetRandomAmount.
            return rnd.Next(Min, Max);
        }
    }
}
