#if UNITY_EDITOR || !UNITY_WEBGL
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineExtension
{
	[System.Serializable]
	public class PC2DAddOrRemoveCameraTargetClip : PlayableAsset, ITimelineClipAsset
	{
        public TimelineClip ClipReference { get; set; }
                		
		public ExposedReference<Transform> cameraTarget;

		public ClipCaps clipCaps
		{
			get { return ClipCaps.None; }
		}
		
		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
		{
			var playable = ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>.Create(graph, template);
			var clone = playable.GetBehaviour();
            clone.ClipReference = ClipReference;						
			clone.cameraTarget = cameraTarget.Resolve(graph.GetResolver());
            			
            return playable;
		}
		
		public PC2DAddOrRemoveCameraTargetBehaviour template = new PC2DAddOrRemoveCameraTargetBehaviour();
    }
}
#endif
