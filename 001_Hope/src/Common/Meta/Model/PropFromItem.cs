/*
 * Holds one acquisition source for a prop: the source code and the icon shown for it.
 */
using Hope.Common.Code;

namespace Hope.Common.Meta.Model
{
    public class PropFromItem
    {
        public PropFromCode FromCode;
        public string Icon;
    }
}
