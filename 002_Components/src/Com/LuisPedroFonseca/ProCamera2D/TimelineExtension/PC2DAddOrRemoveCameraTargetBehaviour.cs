#if UNITY_EDITOR || !UNITY_WEBGL
using UnityEngine;
using UnityEngine.Playables;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineExtension
{
	[System.Serializable]
	public class PC2DAddOrRemoveCameraTargetBehaviour : PlayableBehaviour
	{
        public UnityEngine.Timeline.TimelineClip ClipReference { get; set; }

        public Transform cameraTarget;
		public PC2DAddOrRemoveCameraTarget action;

		public float ClipStartTime
		{
			get { return (float)ClipReference.start; }
		}

        public override void OnGraphStart(Playable playable)
        {
            ClipReference.displayName = this.action == PC2DAddOrRemoveCameraTarget.Add ? "Add Camera Target" : "Remove Camera Target";
            base.OnGraphStart(playable);
        }
    }
}
#endif
