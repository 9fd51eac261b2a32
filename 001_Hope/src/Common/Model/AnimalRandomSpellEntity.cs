/*
 * Entity pairing a CountryTypeCode with two lists, one of byte pairs and one of int pairs, each
 * list tagged with an AnimalOwnedSegment code and created empty on a new instance.
 */
using System.Collections.Generic;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class AnimalRandomSpellEntity : Header.EntityBase
    {
        /// <summary>
        /// Country carries no NetworkDataMember code, unlike both lists.
        /// </summary>
        public CountryTypeCode Country { get; set; }

        [NetworkDataMember(Code = (byte)AnimalOwnedSegment.UnSavedSpellList)]
        public List<ByteItem> UnSavedSpellList { get; set; } = new List<ByteItem>();

        [NetworkDataMember(Code = (byte)AnimalOwnedSegment.PropList)]
        public List<IntIntItem> PropList { get; set; } = new List<IntIntItem>();
    }
}
