/*
 * Holds the action menu for one land tile on the strategic map. OnSLG_地块操作 reads key 1 as a
 * LandInfo and key 2 as a list of menu ids. It rebuilds MenuList from those ids, stores the tile's
 * coordinates in X and Y and shows the view. Clicking an item logs it, hides the view and sends
 * the stored coordinates together with that item's menu type.
 */
using System.Collections.Generic;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_SLG_战略地图 : BaseViewModel<视图_SLG_战略地图>
{
    private string _sprite;
    private SLGResourceType _resourceType;
    private byte _resourceLevel;
    private string _masterName;
    private ObjectId _masterId;
    private string _shortName;
    private short _x;
    private short _y;

    public ObservableList<SLGMenuItemViewModel> MenuList { get; set; } = new ObservableList<SLGMenuItemViewModel>();

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnSLG_地块操作(ExitGames.Client.Photon.EventData response)
    {
        Dictionary<byte, object> dic;
        GameUtils.TryReadDic(response.Parameters, 1, out dic);

        System.Collections.IList list;
        GameUtils.TryReadDic(response.Parameters, 2, out list);

        LandInfo info = new LandInfo();

        NetworkDataContract<LandInfo>.Deserialize(dic, info);

        // The menu is rebuilt from scratch on each event.
        MenuList.Clear();

        // Each element is unboxed to byte, so an element of any other type throws
        // InvalidCastException.
        foreach (byte menuId in list)
        {
            AddMenu(menuId);
        }

        // Click commands read X and Y only when clicked, so they use the coordinates from the
        // latest event.
        X = info.Lv.X;
        Y = info.Lv.Y;
        View.Show();
    }

    #region BaseView override

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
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

    #endregion


    #region UI 绑定

    public string Sprite
    {
        get => _sprite;
        set => SetProperty(ref _sprite, value);
    }

    public SLGResourceType ResourceType
    {
        get => _resourceType;
        set => SetProperty(ref _resourceType, value);
    }

    public byte ResourceLevel
    {
        get => _resourceLevel;
        set => SetProperty(ref _resourceLevel, value);
    }

    public string MasterName
    {
        get => _masterName;
        set => SetProperty(ref _masterName, value);
    }

    public ObjectId MasterId
    {
        get => _masterId;
        set => SetProperty(ref _masterId, value);
    }

    public string ShortName
    {
        get => _shortName;
        set => SetProperty(ref _shortName, value);
    }

    public short X
    {
        get => _x;
        set => SetProperty(ref _x, value);
    }

    public short Y
    {
        get => _y;
        set => SetProperty(ref _y, value);
    }

    #endregion

    #region MyRegion

    /// <summary>
    /// The byte becomes SLGMenuType, and its name is used for both the sprite and the label. A
    /// value with no enum member gives its number as text; for example, 7 gives "7".
    /// </summary>
    private void AddMenu(byte menuId)
    {
        SLGMenuType menuType = (SLGMenuType) menuId;
        SLGMenuItemViewModel vm = new SLGMenuItemViewModel()
        {
            Sprite = menuType.ToString(),
            Name = menuType.ToString(),
        };
        // Each command captures its own item, so a click reports the right menu type.
        vm.ClickCommand = new DelegateCommand(()=>OnClickMenu(vm));
        vm.MenuType = menuType;
        MenuList.Add(vm);
    }

    private void OnClickMenu(SLGMenuItemViewModel vm)
    {
        Debug.LogFormat("你点击了SLG菜单:" + vm.Name);
        View.Hide();
        // The coordinates come from the X and Y stored by the last tile event.
        LandVector landVector = new LandVector(X, Y);
        NetworkFactory.SendOperationEvent(OperationEventCode.SLG_LandClickMenu, landVector, (byte) vm.MenuType);
    }

    #endregion

    /// <summary>
    /// One entry of the tile menu. MenuType is a plain field and is not bound.
    /// </summary>
    public class SLGMenuItemViewModel : BindableObject
    {
        public SLGMenuType MenuType;
        private string _sprite;
        private string _name;
        private ICommand _clickCommand;

        public string Sprite
        {
            get => _sprite;
            set => SetProperty(ref _sprite, value, false);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value, false);
        }
    }
}
