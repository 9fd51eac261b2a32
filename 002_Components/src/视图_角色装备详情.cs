/*
 * Shows details for UiState.SelectedPlayerEquipment. 刷新 clears both gain lists, fills name,
 * description, icon and base gains from the local meta, and sends a 详情 request; the 详情 handler
 * then appends refine gains from the response. Show stores the node to load later and opens View,
 * while ShowSingleView runs 刷新 itself and opens SingleView. 点击装备炼化按钮 allows refining only for
 * equipment at level 30 or above.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_角色装备详情 : BaseViewModel<视图_角色装备详情>
{
	/// <summary>
	/// Second panel opened by ShowSingleView in place of the main View.
	/// </summary>
	public Doozy.Engine.UI.UIView SingleView;

	/// <summary>
	/// Set by Show; 点击装备炼化按钮 passes it to GraphNodeLoader.LoadNode under "角色".
	/// </summary>
	public string NextNodeName;

	private string _equipmentName;

	public ObservableList<GainItemViewModel> BaseGain { get; set; } = new ObservableList<GainItemViewModel>();

	public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();

	public string EquipmentName
	{
		get
		{
			return _equipmentName;
		}
		set
		{
			SetProperty<string>(ref _equipmentName, value, "EquipmentName");
		}
	}

	private string _category = "装备";

	public string Category
	{
		get
		{
			return _category;
		}
		set
		{
			SetProperty<string>(ref _category, value, "Category");
		}
	}

	private string _equipmentDesc;

	private string _sprite;

	public string EquipmentDesc
	{
		get
		{
			return _equipmentDesc;
		}
		set
		{
			SetProperty<string>(ref _equipmentDesc, value, "EquipmentDesc");
		}
	}

	public string Sprite
	{
		get
		{
			return _sprite;
		}
		set
		{
			SetProperty<string>(ref _sprite, value, "Sprite");
		}
	}

	protected override void OnStart()
	{
	}

	private void OnEnable()
	{
		NetworkFactory.AddSubEventListener(SubEventCode.角色_装备_详情, 角色_装备_详情);
	}

	private void OnDisable()
	{
		NetworkFactory.RemoveSubEventListener(SubEventCode.角色_装备_详情, 角色_装备_详情);
	}

	/// <summary>
	/// Appends without clearing, relying on 刷新 having emptied RefineGain before it sent the
	/// request. Missing or null key 1 leaves the list as is.
	/// </summary>
	private void 角色_装备_详情(EventData response)
	{
		IList result;
		if (!GameUtils.TryReadDic(response.Parameters, 1, out result) || result == null)
		{
			return;
		}
		foreach (IntItem item in result)
		{
			GainObject gainObject = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == item.Id);
			if (gainObject == null)
			{
				Debug.LogErrorFormat("炼化属性不存在 " + item.Id);
			}
			else
			{
				RefineGain.Add(new GainItemViewModel(gainObject.Name, gainObject.ToPanelString(item.V)));
			}
		}
	}

	protected override void OnShowStart()
	{
		刷新();
	}

	/// <summary>
	/// With no selected equipment it returns after clearing the lists, so name, description and
	/// sprite keep their earlier values.
	/// </summary>
	private void 刷新()
	{
		Instance.BaseGain.Clear();
		RefineGain.Clear();
		EquipmentObject selectedPlayerEquipment = UiState.SelectedPlayerEquipment;
		if (selectedPlayerEquipment == null)
		{
			return;
		}
		// The request goes out before the base gains are filled; refine gains arrive later through
		// the 详情 handler.
		NetworkFactory.SendOperationEvent(OperationEventCode.角色_装备_详情, (byte)selectedPlayerEquipment.Part);
		Instance.EquipmentName = selectedPlayerEquipment.Name;
		Instance.EquipmentDesc = selectedPlayerEquipment.Desc;
		Instance.Sprite = selectedPlayerEquipment.Icon;
		Instance.BaseGain.Clear();
		foreach (IntItem item in selectedPlayerEquipment.PlayerBaseGain)
		{
			GainObject gainObject = MetaTable<GainObject>.ItemList.FirstOrDefault((GainObject p) => p.Id == item.Id);
			GainItemViewModel item2 = new GainItemViewModel(gainObject.Name, gainObject.ToPanelString(item.V));
			Instance.BaseGain.Add(item2);
		}
	}

	protected override void OnShowFinished()
	{
	}

	protected override void OnHideStart()
	{
	}

	protected override void OnHideFinished()
	{
	}

	public void 升级按钮()
	{
	}

	public void 炼化按钮()
	{
	}

	public static void Show(string nextNodeName)
	{
		Instance.NextNodeName = nextNodeName;
		Instance.View.Show(true);
	}

	public static void ShowSingleView()
	{
		Instance.刷新();
		Instance.SingleView.Show(true);
	}

	/// <summary>
	/// Nothing happens when no equipment is selected. At level 29 a message is shown, and at level
	/// 30 the stored node is loaded.
	/// </summary>
	public void 点击装备炼化按钮()
	{
		if (UiState.SelectedPlayerEquipment != null)
		{
			if (UiState.SelectedPlayerEquipment.Level < 30)
			{
				视图_冒泡消息.ShowMessage("装备30级后开启炼化");
			}
			else
			{
				GraphNodeLoader.LoadNode("角色", NextNodeName);
			}
		}
	}

	public class GainItemViewModel : BindableObject
	{
		private string _name;

		private string _gainValue;

		public GainItemViewModel(string name, string v)
		{
			Name = name;
			GainValue = v;
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				SetProperty(ref _name, value, "Name", false);
			}
		}

		public string GainValue
		{
			get
			{
				return _gainValue;
			}
			set
			{
				SetProperty(ref _gainValue, value, "GainValue", false);
			}
		}
	}
}
