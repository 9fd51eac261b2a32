/*
 * A data-bound item panel for battle. SetPropInfo rebuilds ViewModelList from server rows, takes
 * each item's icon and name from its MetaTable<PropObject> config, and registers this object as
 * the binding source "BattleProps". Clicking an entry passes the item's id to 战斗界面 and opens
 * target selection. Awake publishes the static Instance and subscribes to the show and hide
 * finished events of _view.
 */
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using System.Collections.Generic;
using MongoDB.Bson;
using UnityEngine;

 

public class BattleProps : BindableMonoBehaviour
{
    /// <summary>
    /// 单例模式，方便其他战斗背景板访问此实例
    /// </summary>
    public static BattleProps Instance;
    /// <summary>
    /// SetPropInfo changes this same list in place; only replacing the whole list goes through
    /// SetProperty.
    /// </summary>
    private   ObservableList<ItemViewModel> _viewModelList = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> ViewModelList
    {
        get => _viewModelList;

        set => SetProperty(ref _viewModelList, value);
    }
    private void Awake()
    {
        Instance = this;
        // _view must be assigned in the inspector, or Awake throws NullReferenceException.
        _view.ShowBehavior.OnFinished.Event.AddListener(OnViewShow);
        _view.HideBehavior.OnFinished.Event.AddListener(OnViewHide);
    }

    private void Start()
    {

    }
    /// <summary>
    /// 界面显示的过程中会触发此事件
    /// </summary>
    private void OnViewShow()
    {

    }
    private void OnViewHide()
    {

    }


    /// <summary>
    /// 设置道具列表信息
    /// </summary>
    public void SetPropInfo(List<Dictionary<byte, object>> propList)
    {
        // Each row holds an ObjectId under key 1, an int type id under key 2 and an int count
        // under key 3; the casts are unboxing, so other stored types throw.
        ViewModelList.Clear();
        foreach (var kv in propList)
        {
            var id = (ObjectId)kv[1];
            var propTypeId = (int)kv[2];
            var propCount = (int)kv[3];

            // The type id is used as the index with no existence check, so a type id the table
            // lacks throws here.
            var prop = MetaTable<PropObject>.ItemList[propTypeId];

            var item = new ItemViewModel();
            item.Id = id;
            // Icon stays empty; the picture comes through Sprite, which SetIcon sets below.
            item.Icon = "";
            item.Amount = propCount;
            item.Tag = "";
            // item is declared inside the loop, so each command captures its own entry.
            item.ClickCommand = new DelegateCommand(()=>OnClickItem(item));
            item.SetIcon(prop.Icon);//设置道具图片
            item.Name= prop.Name;
            ViewModelList.Add(item);

            
        }
        BindingHelper.AddSource("BattleProps",this);
    }
    /// <summary>
    /// Sets the item's ObjectId as the current function id on 战斗界面, then shows the target-selection
    /// node titled with the item's name.
    /// </summary>
    private void OnClickItem(ItemViewModel item) {
        战斗界面.Instance.SetFunctionId(item.Id);
        战斗界面.Instance.ShowSelectTargetNode("选择人物道具目标", item.Name, "请选择目标");

    }

    private void UpdatePropAmount()
    {
       
    }
    /// <summary>
    /// Every setter goes through SetProperty so bound views get change notifications; SetIcon
    /// writes Sprite, not Icon.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        private ObjectId _id;
        public ObjectId Id {
          get { return _id; }
          set { SetProperty(ref _id, value); }
        }
        private string _icon;
        public string Icon {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }
        private int _amount;
        public int Amount {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }
        private string _name;
        public string Name {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        private string _tag;
        public string Tag {
            get { return _tag; }
            set { SetProperty(ref _tag, value); }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }
        private string _sprite;
        public string Sprite
        {
            get => _sprite;

            set => SetProperty(ref _sprite, value);
        }


        public void SetIcon(string name)
        {
            Sprite=name;
        }

        public   ItemViewModel()
        {
        }
    }
    public Doozy.Engine.UI.UIView _view;
}
