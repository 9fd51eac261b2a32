/*
 * When invoked, passes the name from field 1 to WorkerStartMessage.Trigger.
 */
using Hope.Common.Protocol;

namespace Components.Events
{
	public class WorkerStartEvent:EventComponent
	{
		[NetworkDataMemberAttribute(Code = 1)]
		public string Name { get; set; }
		public override void Invoke()
		{
			WorkerStartMessage.Trigger(Name);
		}
	}
}
