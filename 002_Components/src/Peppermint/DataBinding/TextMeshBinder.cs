/*
 * Binds a data-context path to the Text property and writes each value into the TMP_Text on this
 * object. A value is shown directly with ToString, or through formatString when one is set.
 */
using TMPro;
using UnityEngine;

namespace Peppermint.DataBinding
{
    [Binder]
    [RequireComponent(typeof(TMP_Text))]
    [AddComponentMenu("Peppermint/Data Binding/Binder/UI/TextMesh Binder")]
    public class TextMeshBinder : MonoBehaviour
    {
        public string path;
        public string formatString;

        private TMP_Text target;
        private IBinding binding;
        private IDataContext dataContext;

        /// <summary>
        /// The binding writes into the property named "Text".
        /// </summary>
        public object Text { set { SetText(value); } }

        // Use this for initialization
        void Start()
        {
            target = GetComponent<TMP_Text>();
            if (target == null)
            {
                Debug.LogError("Require Text Component", this.gameObject);
                return;
            }

            CreateBinding();
        }

        private void OnDestroy()
        {
            BindingUtility.RemoveBinding(this.binding, this.dataContext);
        }

        private void CreateBinding()
        {
            this.binding = new Binding(path, this, "Text");
            BindingUtility.AddBinding(this.binding, this.transform, out this.dataContext);
        }

        private void SetText(object value)
        {
            // Without a format string, a null value clears the text.
            if (string.IsNullOrEmpty(formatString))
            {
                if (value == null)
                    target.text = null;
                else
                    target.text = value.ToString();
            }
            else
            {
                // The value fills {0}: with "Lv {0}" and 5, the text is "Lv 5".
                target.text = string.Format(formatString, value);
            }


        }
    }
}
