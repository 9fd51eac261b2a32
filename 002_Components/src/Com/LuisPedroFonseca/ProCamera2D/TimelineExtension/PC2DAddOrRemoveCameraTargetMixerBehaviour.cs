#if UNITY_EDITOR || !UNITY_WEBGL
using UnityEngine;
using UnityEngine.Playables;

namespace Com.LuisPedroFonseca.ProCamera2D.TimelineExtension
{
	public class PC2DAddOrRemoveCameraTargetMixerBehaviour : PlayableBehaviour
	{
        private float _currentTime;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			var inputCount = playable.GetInputCount();
			var currentTime = (float)playable.GetGraph().GetRootPlayable(0).GetTime();
			
			for (int i = 0; i < inputCount; i++)
			{				
				var inputPlayable = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)playable.GetInput(i);
				var input = inputPlayable.GetBehaviour();

                if (Application.isPlaying)
                {
                    // Clip start crossed
                    var rewind = _currentTime <= input.ClipStartTime && currentTime > input.ClipStartTime;

                    if (rewind)
                    {
                        if (input.action == PC2DAddOrRemoveCameraTarget.Add)
                            Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.AddCameraTarget(input.cameraTarget);
                        else
                            Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.RemoveCameraTarget(input.cameraTarget, 0);
                    }
                }
			}

            _currentTime = currentTime;
		}
	}
}
#endif
