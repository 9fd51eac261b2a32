/*
 * Extends the A* pathfinding AIPath so a character's model follows its motion: each movement step
 * turns the model toward the direction of travel and switches between walk and idle animations.
 * SetDestination re-enables movement and computes the path at once. On arrival the callback runs,
 * movement stops, and heroes notify HeroManager.
 */
using UnityEngine;
using Pathfinding;

namespace Components.Player.Scripts
{
	public class MmoPath : AIPath
	{
		CharacterModelBox modelBox;
		
		/// <summary>
		/// 当到达目标点时的Callback
		/// </summary>
		public System.Action OnTargetReachedAction;
	
		Vector3 targetPosition = Vector3.zero;

		public bool IsHero;
		public bool IsWalking;
		
		public override void OnTargetReached()
		{
			// The callback runs before StopMove, while movement flags are still on.
			OnTargetReachedAction?.Invoke();
		
			StopMove();

			if (IsHero)
			{
				HeroManager.Instance.OnHeroReachedTarget();
			}
		}

		protected override void Start()
		{
			base.Start();
			modelBox = GetComponent<CharacterModelBox>();
		}
	
		public void StopMove()
		{
			canSearch = false;
			isStopped = true;
			canMove = false;

			if (modelBox != null && modelBox.Model != null)
			{
				IsWalking = false;
				modelBox.Model.SwitchIdle();
			}
		}

		protected override void MovementUpdateInternal(float deltaTime, out Vector3 nextPosition, out Quaternion nextRotation)
		{
			base.MovementUpdateInternal(deltaTime, out nextPosition, out nextRotation);
			if (modelBox.Model != null)
			{
				var offset = nextPosition - transform.position;
				if (canMove)
				{
					//如果角色坐标不同
					if (offset.x != 0 || offset.y != 0 || offset.z != 0)
					{
						//获取角度
						var angle = FindDegree(offset.x, offset.z);
						modelBox.Model.SetAngle(angle);
						
						// SwitchWalk is called only on the change from idle, so the walk animation
						// is not restarted every step.
						if (modelBox.Model.IsWalking)
						{
							return;
						}
							
						//保存移动状态
						IsWalking = true;
							
						//切换成跑动动画
						modelBox.Model.SwitchWalk();
						Debug.LogFormat("test777 switch walk");
						return;
					}
				}
					
				Debug.LogFormat("test777 switch to idle "+modelBox.Model.IsWalking);

				if (modelBox.Model.IsWalking)
				{
					//保存移动状态
					IsWalking = false;
							
					//切换idle动画
					modelBox.Model.SwitchIdle();
				}
			}
		}
		
		/// <summary>
		/// 设置角色移动到的位置
		/// </summary>
		/// <param name="p"></param>
		public void SetDestination(Vector3 p)
		{
			Debug.LogFormat("SetDestination = "+p.ToString());
			destination = p;
			canMove = true;
			isStopped = false;
			 // Waits for the path to finish computing before returning.
			 seeker.StartPath(transform.position, p).BlockUntilCalculated();
		}
		
		/// <summary>
		/// 计算从坐标1 移动到 坐标2的角度
		/// </summary>
		/// <param name="x">坐标X</param>
		/// <param name="y">坐标y</param>
		/// <returns>角度</returns>
		public static float FindDegree(float x,float y)
		{
			// Angle from +y toward +x; negatives get 360 added. For example, (1, 0) gives 90, and
			// (-1, 0) gives -90, then 270.
			float value = (float)(Mathf.Atan2(x, y) / Mathf.PI * 180f);
		    if (value < 0)
		    {
		        value += 360f;
		    }
		    return value;
		}
	}
}
