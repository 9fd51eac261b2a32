/*
 * One line of story dialog: its text and an IsSelf flag.
 */
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public class StoryDialogItem
    {
        [NetworkDataMember(Code = 2)]
        public string Content { get; set; }

        [NetworkDataMember(Code = 3)]
        public bool IsSelf { get; set; }
    }
}
