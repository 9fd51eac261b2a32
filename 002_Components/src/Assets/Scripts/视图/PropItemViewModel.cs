/*
 * Bindable state for one prop slot. ClickCommand, Sprite and Amount raise changes through
 * SetProperty. Id and Meta are plain fields that this class never assigns.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;

using Hope.Common.Meta;
using Hope.Common.Meta.Model;

/// <summary>
/// 道具
/// </summary>
namespace Assets.Scripts.视图
{
    public class PropItemViewModel : BindableObject
    {
        /// <summary>
        /// Plain fields, so changing Id or Meta does not notify bindings.
        /// </summary>
        public ObjectId Id;
        public PropObject Meta;

        ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                SetProperty(ref _clickCommand, value);
            }
        }

        string _sprite;

        public string Sprite
        {
            get
            {
                return _sprite;
            }
            set
            {
                SetProperty(ref _sprite, value);
            }
        }

        int _amount;

        public int Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                SetProperty(ref _amount, value);
            }
        }


    }
}
