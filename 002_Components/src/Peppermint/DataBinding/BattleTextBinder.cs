/*
 * Shows a message on a UI Text through data binding and animates it with DOTween. Start gets the
 * Text and registers bindings for ViewModel and Message with the data context found from this
 * transform. Each Message assignment reads text, style and colour from a byte-keyed dictionary and
 * plays a scale or fade sequence. When the sequence ends, the text is hidden and the view model's
 * OnAnimationFinished is invoked. OnDestroy removes the bindings and kills the current sequence.
 */
using Assets.Scripts.视图;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Peppermint.DataBinding
{
    [Binder]
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("Peppermint/Data Binding/Binder/UI/Battle Text Binder")]
    public class BattleTextBinder : MonoBehaviour
    {
        [HideInInspector]
        public Text Text ;

        private  IDataContext dataContext;
		private List<IBinding> bindingList;

        HeaderMessageTextItemViewModel _viewModel;


        /// <summary>
        /// A null value is ignored, so the last view model stays in place. Setting MyBinder lets
        /// the view model reach this component.
        /// </summary>
        public HeaderMessageTextItemViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if (value == null)
                    return;
                _viewModel = value;
                _viewModel.MyBinder = this;
            }
        }

        void Start()
        {
            Text = GetComponent<Text>();
            if (Text == null)
            {
                Debug.LogError("Require Text Component", gameObject);
                return;
            }
            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(bindingList, dataContext);
            mySequence?.Kill();
        }

        /// <summary>
        /// Each binding uses the same name for the source path and the target property, so the
        /// source must expose properties named ViewModel and Message.
        /// </summary>
        private void CreateBinding()
		{
			bindingList = new List<IBinding>();
            Binding viewModelBinding = new(nameof(ViewModel), this, nameof(ViewModel));
            Binding messageBinding = new(nameof(Message), this, nameof(Message));


            
			bindingList.Add(viewModelBinding);
			bindingList.Add(messageBinding);

			// The data context returned here is kept so OnDestroy can remove the same bindings
			// from it.
			BindingUtility.AddBinding(bindingList, transform, out dataContext);
        }



        /// <summary>
        /// Write-only binding target: every assignment restarts the display and animation.
        /// </summary>
        public Dictionary<byte, object> Message
        {
            set
            {
                SetText(value);
            }
        }

        Sequence mySequence;

        private void SetText(Dictionary<byte, object> dic)
        {
            Color color;
            // Dictionary keys 1, 2 and 3 hold the message, the ClientMessageStyle and the colour.
            GameUtils.TryReadDic(dic, 1, out string message);
            GameUtils.TryReadDic(dic, 2, out ClientMessageStyle style);
            GameUtils.TryReadDic(dic, 3, out color);

            Text.text = message;
            // Alpha is forced to 1, so the text shows at full opacity even if the supplied colour
            // is transparent.
            color.a = 1;
            Text.color = color;

            mySequence = DOTween.Sequence();
            // For 重度缩放 the text scales to 3.5 and then to 2.5, 0.3s each (0.6s in total); for 轻度缩放
            // it scales to 2.5 and then to 2; any other style fades alpha from 1 to 0.5 over 3s.
            if (style == ClientMessageStyle.重度缩放)
            {
                mySequence.Append(this.Text.transform.DOScale(new Vector3(3.5f, 3.5f, 3.5f), 0.3f));
                mySequence.Append(this.Text.transform.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 0.3f));
            }
            else if (style == ClientMessageStyle.轻度缩放)
            {
                mySequence.Append(this.Text.transform.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 0.3f));
                mySequence.Append(this.Text.transform.DOScale(new Vector3(2f, 2f, 2f), 0.3f));
            }
            else
            {
                mySequence.Append(Text.DOFade(0.5f, 3f));
            }
            // On completion the text becomes transparent and empty before the view model is
            // notified.
            mySequence.onComplete += () =>
            {
                color.a = 0;
                Text.color = color;
                Text.text = "";
                ViewModel.OnAnimationFinished?.Invoke(ViewModel);
            };
        }
	}
}
