/*
 * Base class for inventory item view models. It carries the entity model, display name,
 * description, sprite and menu items, plus bindable menu visibility and custom text. Awake
 * registers each instance in PropFactory.ViewModelDictionary under its concrete type name.
 * DoAction sends a package action for the model and menu item, then hides the view. Subclasses
 * fill CustomContent by overriding OnUpdateModel.
 */
using Doozy.Engine.UI;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

namespace Components.Inventory.Scripts
{
    public abstract class PropViewModel : BindableMonoBehaviour
    {
        protected UIView _view;

        protected PropFactory.ComponentConfig PropConfig;

        /// <summary>
        /// Reading Id requires Model to be set, since it reads the model's id.
        /// </summary>
        public ObjectId Id => Model.Id;
        
        public PropEntity Model { get; set; }

        public string Name { get; set; }

        public string Desc { get; set; }

        public Sprite Sprite { get; set; }
        public ObservableList<MenuItemViewModel> MenuItemList { get; } = new ObservableList<MenuItemViewModel>();
        
        public ICommand DeleteCommand { get; set; }
        
        private bool _showActionList;
        public bool ShowMenu
        {
            get => _showActionList;
            set => SetProperty(ref _showActionList, value);
        }
        
        private string _customContent;
        public string CustomContent
        {
            get => _customContent;
            set => SetProperty(ref _customContent, value);
        }
        
        private void Awake()
        {
            // Removing any earlier entry keeps one view model per concrete type, with the latest
            // awake instance winning, and avoids the duplicate-key exception from Add.
            if (PropFactory.ViewModelDictionary.ContainsKey(GetType().Name))
            {
                PropFactory.ViewModelDictionary.Remove(GetType().Name);
            }
            PropFactory.ViewModelDictionary.Add(GetType().Name, this);
        }

        public void Rebind()
        {
        }

        private void OnActionListCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
        }

        protected void DoAction(MenuItemViewModel vm)
        {
            // The operation carries the model id and the chosen item's code; _view must be
            // assigned before this runs.
            NetworkFactory.SendOperation(OperationCode.PackageAction, new object[] { Id, vm.Code });
            _view.Hide();
        }
        
        public virtual void OnUpdateModel()
        {
            
        }

        private void Delete()
        {
        }
        
        /// <summary>
        /// One menu entry: its display name, the action code sent by DoAction, and its click
        /// command.
        /// </summary>
        public class MenuItemViewModel : BindableObject
        {
            private string _name;
            public string Name
            {
                get => _name;
                set => SetProperty(ref _name, value, nameof(Name), false);
            }
            
            private byte _code;
            public byte Code
            {
                get => _code;
                set => SetProperty(ref _code, value, nameof(Code), false);
            }
            
            private ICommand _clickCommand;
            public ICommand ClickCommand
            {
                get => _clickCommand;
                set => SetProperty(ref _clickCommand, value, nameof(ClickCommand), false);
            }
        }
    }
}
