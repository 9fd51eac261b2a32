/*
 * When invoked, logs the scene name from field 1 and then calls GameManager.Instance.GoHome
 * without passing that name on.
 */
using Hope.Common.Protocol;
using UnityEngine;

namespace Components.Events
{
    public class OpenScene:EventComponent
    {
        [NetworkDataMemberAttribute(Code = 1)]
        public string SceneName { get; set; }

        public override void Invoke()
        {
            Debug.LogFormat("open scene {0}",SceneName);
            GameManager.Instance.GoHome();
        }
    }
}
