/*
 * Carries an ObjectId, a self flag and message text from fields 1 to 3, and when invoked hands
 * itself to BaseViewModel<视图_好友>.Instance.AddMessageEvent.
 */
using Doozy.Engine;
using Hope.Common.Protocol;
using MongoDB.Bson;
using UnityEngine;

namespace Components.Events
{
	public class SendFriendMessage: EventComponent
	{
		[NetworkDataMemberAttribute(Code = 1)]
		public ObjectId Fid { get; set; }
		[NetworkDataMemberAttribute(Code = 2)]
		public bool IsSelf { get; set; }
		[NetworkDataMemberAttribute(Code = 3)]
		public string Message { get; set; }


		public override void Invoke()
		{
            BaseViewModel<视图_好友>.Instance.AddMessageEvent(this);
        }

    }
}
