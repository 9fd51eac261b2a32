/*
 * Item view model for one floating battle text. It holds the message dictionary built by
 * BattleItemViewModel (key 1 text, key 2 style, key 3 color) and an OnAnimationFinished callback
 * that its owner uses to remove it.
 */
using System;
using System.Collections.Generic;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.视图
{
    public class HeaderMessageTextItemViewModel : BindableObject
    {
        Dictionary<byte, object> _message;

        /// <summary>
        /// Set by the creating Say method; it must be invoked with this item for the item to leave
        /// its list.
        /// </summary>
        public Action<HeaderMessageTextItemViewModel> OnAnimationFinished;

        public HeaderMessageTextItemViewModel(Dictionary<byte, object> dic)
        {
            this.Message = dic;
        }

        public BattleTextBinder MyBinder { get; set; }
        public Dictionary<byte, object> Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetProperty(ref _message,value);
            }
        }

        public HeaderMessageTextItemViewModel ViewModel => this;
 

        Text _text;

        public Text Text
        {
            get
            {
                return _text;
            }
            set
            {
                SetProperty(ref _text, value);
            }
        }
    }
}
