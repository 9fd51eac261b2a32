/*
 * Keeps one scene-wide list of name-plate view models and offers static helpers to attach, remove,
 * show and hide plates by the world transform they follow. Awake stores the instance and Start
 * registers it as a binding source, so the static calls return early or log an error until Awake
 * has run. Bind adds the item at once but waits until the end of the frame before wiring its
 * WorldTargetBinder. The item's WorldTargetBinder must be assigned by then, or that step throws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Vector3 = UnityEngine.Vector3;

namespace Assets.Scripts
{
	public class BattleNameViewModel : MonoBehaviour
	{
		/// <summary>
		/// Set by the last object to run Awake and null before that; every static helper checks it
		/// first.
		/// </summary>
		public static BattleNameViewModel Instance;
		
		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			// The source is registered under the class name, so bindings that look up
			// "BattleNameViewModel" reach this list.
			BindingHelper.AddSource(GetType().Name, this);
		}

		public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

		/// <summary>
		/// The returned item can be filled through SetName or SetTitle straight away; it only
		/// follows mountPoint after the end-of-frame step.
		/// </summary>
		public static ItemViewModel Bind(Transform mountPoint, Vector3 offset)
		{
			if (Instance == null)
			{
				Debug.LogErrorFormat("MmoNameViewModel not ready, pls check CreateMmoNameViewModel");
				return null;
			}

			ItemViewModel vm = new ItemViewModel();
			Instance.ViewModelList.Add(vm);
			Instance.StartCoroutine(Instance.BindMountPoint(mountPoint, vm, offset));
			return vm;
		}

		public static void UnBind(Transform mountPoint)
		{
			if (Instance == null)
				return;

			// The matches are copied with ToList before removal, because removing items from the
			// list while the query still walks it would break the enumeration.
			var waitRmList = Instance.ViewModelList.Where(p => p.WorldTargetBinder.TargetTransform == mountPoint).ToList();
			foreach (var p in waitRmList)
				Instance.ViewModelList.Remove(p);
		}

		public static void OnTargetEnable(Transform mountPoint)
		{
			if (Instance == null)
				return;

			// Unlike UnBind and OnTargetDisable, this filter skips items whose WorldTargetBinder
			// is still null.
			var list = Instance.ViewModelList.Where(p => p.WorldTargetBinder != null && p.WorldTargetBinder.TargetTransform == mountPoint).ToList();
			foreach (var p in list)
			{
				// Each matching item needs Transform set, or this line throws.
				p.Transform.gameObject.SetActive(true);
			}
		}

		public static void OnTargetDisable(Transform mountPoint)
		{
			if (Instance == null)
				return;

			var list = Instance.ViewModelList.Where(p => p.WorldTargetBinder.TargetTransform == mountPoint).ToList();
			foreach (var p in list)
			{
				p.Transform.gameObject.SetActive(false);
			}
		}

		private IEnumerator BindMountPoint(Transform mountPoint, ItemViewModel vm, Vector3 offset)
		{
			yield return new WaitForEndOfFrame();
			vm.WorldTargetBinder.TargetTransform = mountPoint;
			vm.WorldTargetBinder.Offset = offset;
			// If SetName ran in the same frame as Bind, the GameObject name already picks up that
			// text here.
			vm.WorldTargetBinder.gameObject.name = vm.MmoName;
		}

		/// <summary>
		/// Properties that go through SetProperty notify bindings under the given name string;
		/// Transform and WorldTargetBinder are plain fields and raise no notification.
		/// </summary>
		public class ItemViewModel : BindableObject
		{
			private bool _showSprite;
			private bool _showName;
			private bool _showTitle;
			private string _sprite;
			private string _mmoName;
			private string _mmoTitle;

			private Color _nameColor;
			private Color _titleColor;
			private RectTransform _transform;
			private WorldTargetBinder _worldTargetBinder;


			public void SetTitle(string mmoTitle, Color color)
			{
				// Setting a title also turns its display on, while HideTitle only clears the flag
				// and keeps the text and colour.
				ShowTitle = true;
				MmoTitle = mmoTitle;
				TitleColor = color;
			}

			public void SetName(string mmoName, Color color)
			{
				ShowName = true;
				MmoName = mmoName;
				NameColor = color;
			}

			public void HideTitle()
			{
				ShowTitle = false;
			}

			public void HideName()
			{
				ShowName = false;
			}


			public bool ShowSprite
			{
				get { return _showSprite; }
				set { SetProperty(ref _showSprite, value, "ShowSprite"); }
			}

			public bool ShowName
			{
				get { return _showName; }
				set { SetProperty(ref _showName, value, "ShowName"); }
			}

			public bool ShowTitle
			{
				get { return _showTitle; }
				set { SetProperty(ref _showTitle, value, "ShowTitle"); }
			}

			public string Sprite
			{
				get { return _sprite; }
				set { SetProperty(ref _sprite, value, "Sprite"); }
			}

			public string MmoName
			{
				get { return _mmoName; }
				set { SetProperty(ref _mmoName, value, "MmoName"); }
			}

			public string MmoTitle
			{
				get { return _mmoTitle; }
				set { SetProperty(ref _mmoTitle, value, "MmoTitle"); }
			}

			public Color NameColor
			{
				get { return _nameColor; }
				set { SetProperty(ref _nameColor, value, "NameColor"); }
			}

			public Color TitleColor
			{
				get { return _titleColor; }
				set { SetProperty(ref _titleColor, value, "TitleColor"); }
			}

			public RectTransform Transform
			{
				get { return _transform; }
				set { _transform = value; }
			}

			public WorldTargetBinder WorldTargetBinder
			{
				get { return _worldTargetBinder; }
				set { _worldTargetBinder = value; }
			}
		}
	}
}
