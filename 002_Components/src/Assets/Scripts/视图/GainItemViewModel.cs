/*
 * Formats one gain entry for display: the name comes from the meta's DisplayName, and the value
 * becomes a signed text. ProgressBar and Perfect are not set here and are left for callers.
 */
using DG.Tweening;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

namespace Assets.Scripts.视图
{
    public class GainItemViewModel : BindableObject
    {
        string _name;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        string _gainValue;

        public string GainValue
        {
            get
            {
                return _gainValue;
            }
            set
            {
                SetProperty(ref _gainValue, value);
            }
        }

        float _progressBar;

        public float ProgressBar
        {
            get
            {
                return _progressBar;
            }
            set
            {
                SetProperty(ref _progressBar, value);
            }
        }

        bool _perfect;

        public bool Perfect
        {
            get
            {
                return _perfect;
            }
            set
            {
                SetProperty(ref _perfect, value);
            }
        }

        /// <summary>
        /// meta must not be null. When ShowType is 百分比, v is divided by 100 and a percent sign is
        /// added: 250 gives "+2.5%", and -50 gives "-0.5%". Otherwise the integer is shown as is: 3
        /// gives "+3", and -3 gives "-3". Zero counts as non-negative and gets a plus sign. Float
        /// ToString follows the current culture, so the decimal separator can vary.
        /// </summary>
        public GainItemViewModel(GainObject meta, int v)
        {
            this.Name = meta.DisplayName;
            if (meta.ShowType == "百分比")
            {
                if (v >= 0)
                {
                    GainValue = "+" + (v / 100f).ToString()+"%";
                }
                else
                {
                    GainValue =  (v / 100f).ToString()+"%";
                }
            }
            else
            {
                if (v >= 0)
                {
                    GainValue = "+" + (v).ToString();
                }
                else
                {
                    GainValue = (v).ToString() ?? "";
                }    
            }
        }
    }
}
