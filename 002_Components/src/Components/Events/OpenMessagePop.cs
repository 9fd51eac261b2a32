using Hope.Common.Protocol;

namespace Components.Events
{
    public class OpenMessagePop : EventComponent
    {
        [NetworkDataMemberAttribute(Code = 1)]
        public string Content { get; set; }

        public override void Invoke()
        {
            // Passes the field 1 text to ShowMessage as an argument, not as its format.
            视图_冒泡消息.ShowMessage("{0}", Content);
        }
    }
}
