/*
 * Moves a UI element each frame so that it sits over a world-space target plus an offset. It
 * projects through the battle camera while a battle is active and through Camera.main otherwise.
 * Awake finds the camera controllers and Start caches the cameras and the parent rect.
 * TargetTransform must be set before LateUpdate runs.
 */
using Components.Battle.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
	public class WorldTargetBinder : MonoBehaviour
	{
		private void Awake()
		{
			// LateUpdate rebuilds Offset.y from this value every frame, so after Awake only the
			// Offset x and z values that are assigned stay in effect.
			this.baseY = this.Offset.y;
			if (this.MC == null)
			{
				this.MC = GameObject.Find("Main Camera");
			}
			
			this.aRpgCamera = this.MC.GetComponent<ARPGCameraController>();
			this.mobileRpgCamera = this.MC.GetComponent<MobileARPGCameraController>();
		}
		

		public float GetCameraDistance()
		{
			return this.mobileRpgCamera.startingDistance;
		}

		private void Start()
		{
			this._mainCamera = Camera.main;
			this._battleCamera = BattleManager.Instance.BattleCamera;
			this._uiRectTransform = base.GetComponent<RectTransform>();
			this._parent = base.transform.parent.GetComponent<RectTransform>();
		}

		private void LateUpdate()
		{
			// The height scales with camera distance against a base of 25: distance 25 keeps baseY
			// 6.5, and distance 50 gives 13.
			this.Offset.y = this.GetCameraDistance() * this.baseY / 25f;
			this.lastPosition = this.TargetTransform.position;
			if (BattleManager.IsBattleActive)
			{
				if (this._battleCamera != null)
				{
					Vector3 vector = this._battleCamera.WorldToScreenPoint(this.TargetTransform.position + this.Offset);
					Vector2 anchoredPosition;
					// A null camera is passed, which fits a screen-space overlay canvas; the point
					// comes back in the parent's local space.
					RectTransformUtility.ScreenPointToLocalPointInRectangle(this._parent, vector, null, out anchoredPosition);
					this._uiRectTransform.anchoredPosition = anchoredPosition;
				}
			}
			else if (this._mainCamera != null)
			{
				Vector3 vector2 = this._mainCamera.WorldToScreenPoint(this.TargetTransform.position + this.Offset);
				Vector2 anchoredPosition2;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(this._parent, vector2, null, out anchoredPosition2);
				this._uiRectTransform.anchoredPosition = anchoredPosition2;
			}
		}

		private float baseY = 6.5f;

		private RectTransform _uiRectTransform;

		public Vector3 Offset;

		private RectTransform _parent;

		public Transform TargetTransform;

		private Vector3 lastPosition = Vector3.zero;

		private Camera _mainCamera;

		private Camera _battleCamera;

		public ARPGCameraController aRpgCamera;

		public MobileARPGCameraController mobileRpgCamera;

		public GameObject MC;
	}
}
