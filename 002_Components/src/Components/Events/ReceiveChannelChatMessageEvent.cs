/*
 * Holds a chat channel, an id, a player name, a character id and the text from fields 1 to 5.
 * Invoke is empty, so only code holding the instance can use these values.
 */
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;

namespace Components.Events
{
    public class ReceiveChannelChatMessageEvent:EventComponent
    {
        [NetworkDataMemberAttribute(Code = 1)]
        public ChatChannelTypeCode ChatChannel { get; set; }
        
        [NetworkDataMemberAttribute(Code = 2)]  
        public ObjectId Id { get; set; }
        
        [NetworkDataMemberAttribute(Code = 3)]  
        public string PlayerName { get; set; }
        
        [NetworkDataMemberAttribute(Code = 4)] 
        public byte CharacterId { get; set; }
        
        [NetworkDataMemberAttribute(Code = 5)]
        public string Content { get; set; }
        public override void Invoke()
        {
            
        }
    }
}
