/*
 * Event with no data fields; invoking it only writes a log line.
 */
using UnityEngine;

namespace Components.Events
{
    public class GoToCrossServerEvent:EventComponent
    {
        public override void Invoke()
        {
            Debug.LogFormat("GoToCrossServerEvent");
        }
    }
}
