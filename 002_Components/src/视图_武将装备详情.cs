/*
 * Shows the details of the equipment held in UiState.SelectedAnimalEquipment. On show, both gain
 * lists are cleared, and the name, description, icon and base gains come from the static meta. A
 * detail request for that part is sent, and its reply adds the refine gains to RefineGain. The
 * reply listener is registered only while the component is enabled. 点击装备炼化按钮 opens the refine
 * screen only for equipment at level 30 or above.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Doozy.Engine.UI;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_武将装备详情 : BaseViewModel<视图_武将装备详情>
{
    /// <summary>
    /// A second view shown by ShowSingle, while Show uses the base View.
    /// </summary>
    public UIView SingleView;
    
    /// <summary>
    /// 右侧炼化列表
    /// </summary>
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
            get => _name;
            set => SetProperty(ref _name, value, nameof(Name), false);
        }

        public string GainValue
        {
            get => _gainValue;
            set => SetProperty(ref _gainValue, value, nameof(GainValue), false);
        }
    }

    /// <summary>
    /// BaseGain comes from the meta's AnimalBaseGain; RefineGain comes from the server reply.
    /// </summary>
    public ObservableList<GainItemViewModel> BaseGain { get; set; } =
        new ObservableList<GainItemViewModel>();

    public ObservableList<GainItemViewModel> RefineGain { get; set; } = new ObservableList<GainItemViewModel>();

    private string _equipmentName;
    private string _category = "装备";
    private string _equipmentDesc;
    private string _sprite;

    protected override void OnStart()
    {
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so detail replies are handled only while enabled.
        NetworkFactory.AddSubEventListener(SubEventCode.武将_装备_详情, 武将_装备_详情);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.武将_装备_详情, 武将_装备_详情);
    }

    /// <summary>
    /// 装备详情 - 炼化效果
    /// </summary>
    /// <param name="response"></param>
    private void 武将_装备_详情(EventData response)
    {
        // Appends without clearing; OnShowStart clears the list before sending the request, so one
        // show gets one set of rows. Unknown gain Ids are logged and skipped.
        response.Parameters.TryReadDic((byte)ParameterCode.Pre1, out IList refineGain);
        if (refineGain != null)
        {
            foreach (IntItem item in refineGain)
            {
                var gainObject = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                if (gainObject == null)
                {
                    Debug.LogErrorFormat("炼化属性不存在 {0}", item.Id);
                    continue;
                }

                RefineGain.Add(new GainItemViewModel(gainObject.Name, gainObject.ToPanelString(item.V)));
            }
        }
    }

    protected override void OnShowStart()
    {
        // Clearing before the request keeps rows from a previously shown equipment out of the new
        // display.
        Instance.BaseGain.Clear();
        RefineGain.Clear();
        EquipmentObject meta = UiState.SelectedAnimalEquipment;
        if (meta != null)
        {
            // The part is sent as a byte; the reply is handled in 武将_装备_详情.
            NetworkFactory.SendOperationEvent(OperationEventCode.武将_装备_详情, (byte)meta.Part);

            Instance.EquipmentName = meta.Name;
            Instance.EquipmentDesc = meta.Desc;
            Instance.Sprite = meta.Icon;
            Instance.BaseGain.Clear();
            // Each IntItem's Id is resolved in the GainObject table, and its V is formatted by
            // ToPanelString.
            foreach (IntItem item in meta.AnimalBaseGain)
            {
                GainObject gainObject = MetaTable<GainObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                var gainItemViewModel = new GainItemViewModel(gainObject.Name, gainObject.ToPanelString(item.V));
                Instance.BaseGain.Add(gainItemViewModel);
            }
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

    public static void Show()
    {
        Instance.View.Show(true);
    }

    #region 属性

    public string EquipmentName
    {
        get => _equipmentName;
        set => SetProperty(ref _equipmentName, value, nameof(EquipmentName));
    }

    public string Category
    {
        get => _category;
        set => SetProperty(ref _category, value, nameof(Category));
    }

    public string EquipmentDesc
    {
        get => _equipmentDesc;
        set => SetProperty(ref _equipmentDesc, value, nameof(EquipmentDesc));
    }

    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value, nameof(Sprite));
    }

    #endregion

    /// <summary>
    /// Shows SingleView instead of the base View that Show uses.
    /// </summary>
    public static void ShowSingle()
    {
        Instance.SingleView.Show(true);
    }

    public void 点击装备炼化按钮()
    {
        // With no equipment selected, the button does nothing and shows no message.
        if (UiState.SelectedAnimalEquipment == null)
            return;
        // Level 29 shows the bubble message and stops; level 30 or higher loads the "武将装备炼化" node
        // under "武将".
        if (UiState.SelectedAnimalEquipment.Level < 30)
        {
            视图_冒泡消息.ShowMessage("装备30级后开启炼化");
            return;
        }

        GraphNodeLoader.LoadNode("武将", "武将装备炼化");
    }
}
