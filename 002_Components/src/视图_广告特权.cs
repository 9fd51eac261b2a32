/*
 * Drives the ad-privilege panel and its reward-indicator particles from three server sub-events,
 * handled while the component is enabled. The info event sets today's and total amounts and
 * rebuilds the reward item list. The discover and exhaust events switch the particle flag both
 * here and on the Dock view, and discovery also stores a reward multiplier. The privilege request
 * is sent on show start, after a video completes, and on scene ready if visible. Clicking an item
 * sends a take operation with its id.
 */
using System.Collections;
using System.Collections.Generic;
using Hope.Common.Code;
using Hope.Common.Meta;
using JetBrains.Annotations;
using Peppermint.DataBinding;
using ExitGames.Client.Photon;
using Hope.Common.Meta.Model;
using UnityEngine;

public class 视图_广告特权 : BaseViewModel<视图_广告特权>
{
    /// <summary>
    /// Rebuilt from scratch on every privilege info event.
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; set; }= new ObservableList<ItemViewModel>();

    /// <summary>
    /// Each of the three listeners added here is removed with the same handler in OnDisable.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.Addiction_Privilege_Info,On广告特权信息);
        NetworkFactory.AddSubEventListener(SubEventCode.Event_TotalPayDiscover,On发现水晶);
        NetworkFactory.AddSubEventListener(SubEventCode.Event_TotalPayExhaust,On水晶枯竭);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.Addiction_Privilege_Info,On广告特权信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Event_TotalPayDiscover,On发现水晶);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Event_TotalPayExhaust,On水晶枯竭);
        
    }

    /// <summary>
    /// Clears this view's flag and the Dock's flag together so both indicators turn off at once;
    /// the stored multiplier is left as it was.
    /// </summary>
    void On水晶枯竭(EventData response)
    {
        ShowParticle = false;
        视图_Dock.Instance.显示每日特权粒子 = false;
    }

    /// <summary>
    /// Reads the multiplier as a byte from numeric key 1, then turns both particle flags on.
    /// </summary>
    void On发现水晶(EventData response)
    {
        byte 奖励倍数;
        GameUtils.TryReadDic(response.Parameters, 1, out 奖励倍数);
        ShowParticle = true;
        this.奖励倍数 = 奖励倍数;
        视图_Dock.Instance.显示每日特权粒子 = true;
    }

    /// <summary>
    /// Sends the same parameterless Addiction_Privilege operation as OnShowStart, whatever value
    /// rid holds.
    /// </summary>
    public void OnVideoComplete(string rid)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.Addiction_Privilege);
    }    
    
    /// <summary>
    /// Sends the request only when the view is visible; a hidden view sends it from OnShowStart the
    /// next time it opens.
    /// </summary>
    public void OnSceneReady()
    {
        Debug.LogFormat("视图_广告特权 OnSceneReady = "+View.IsVisible);
        if (View.IsVisible)
        {
            NetworkFactory.SendOperationEvent(OperationEventCode.Addiction_Privilege);
        }
    }
    
    public bool ShowParticle
    {
        get => _showParticle;
        set => SetProperty(ref _showParticle, value);
    }

    public byte 奖励倍数
    {
        get => _奖励倍数;
        set => SetProperty(ref _奖励倍数, value);
    }

    private bool _showParticle;
    private byte _奖励倍数;

    /// <summary>
    /// Reads the item list, today's amount and total amount from ParameterCode.List, Param and
    /// Param2. It sets the two amounts before rebuilding the items.
    /// </summary>
    void On广告特权信息(EventData response)
    {
        IList menuCode;
        GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.List, out menuCode);  
        
        int todayAmount;
        GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.Param, out todayAmount);  
        
        int totalAmount;
        GameUtils.TryReadDic(response.Parameters, (byte)ParameterCode.Param2, out totalAmount);  
        
        Debug.LogFormat("--- On广告特权信息");  
           
        TodayAmount = todayAmount;        
        TotalAmount = totalAmount;    
        // Cleared first so the panel shows only the items in the latest event.
        ItemList.Clear();
        // Each element is cast to Dictionary<byte,object>, and its fields are read by
        // ItemParameter keys.
        foreach(Dictionary<byte,object> vv in menuCode){  
            int id;
            GameUtils.TryReadDic(vv, (byte)ItemParameter.Id, out id);
            string name;
            GameUtils.TryReadDic(vv,  (byte)ItemParameter.Name, out name);          
            string icon;
            GameUtils.TryReadDic(vv,  (byte)ItemParameter.Icon, out icon);
            TotalPayItemStatus status;
            GameUtils.TryReadDic(vv,  (byte)ItemParameter.Status, out status);
            var vm = new ItemViewModel();
            vm.Id = id;
            vm.Name = name;
            vm.Icon = icon;
            vm.Status = status;
            // The lambda captures this iteration's vm, so each item's click sends its own Id.
            vm.ClickCommand = new DelegateCommand(()=>{
                OnClickItem(vm);
            });
            ItemList.Add(vm);
            Debug.LogFormat("-------- 广告 "+vm.Name+","+vm.Icon);
        }        
    }

    /// <summary>
    /// Sends only the item's int Id; the item list is not changed here and updates only when a new
    /// info event arrives.
    /// </summary>
    void OnClickItem(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.IAP_TotalPay_Take,new object[]{
            vm.Id            
        });
    }

    public int TodayAmount
    {
        get => _todayAmount;
        set => SetProperty(ref _todayAmount, value);
    }

    public int TotalAmount
    {
        get => _totalAmount;
        set => SetProperty(ref _totalAmount, value);
    }

    int _todayAmount;
    int _totalAmount;

    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
        // Requests fresh privilege info every time the view starts showing.
        NetworkFactory.SendOperationEvent(OperationEventCode.Addiction_Privilege);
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
    
    /// <summary>
    /// One reward item. Status holds the TotalPayItemStatus read from the event, and ClickCommand
    /// is assigned by On广告特权信息.
    /// </summary>
    public class ItemViewModel : BindableObject
    {

        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value,false);
        }

        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value,false);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value,false);
        }

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value,false);
        }

        public TotalPayItemStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value,false);
        }
        int _id;
        string _icon;
        string _name;
        TotalPayItemStatus _status;
        ICommand _clickCommand;
    }

}
