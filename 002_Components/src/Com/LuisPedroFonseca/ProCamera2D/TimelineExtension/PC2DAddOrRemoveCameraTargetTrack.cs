#if UNITY_EDITOR || !UNITY_WEBGL
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineExtension
{
    [TrackColor(1, 0, 0.3403339f)]
    [TrackClipType(typeof(PC2DAddOrRemoveCameraTargetClip))]
    public class PC2DAddOrRemoveCameraTargetTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            foreach (var clip in GetClips())
            {
                var asset = clip.asset as PC2DAddOrRemoveCameraTargetClip;
                if (asset != null)
                {
                    asset.ClipReference = clip;
                }
            }

            return ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>.Create(graph, inputCount);
        }
    }
}
#endif
