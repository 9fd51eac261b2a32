/*
 * Binds an Image's fillAmount to the source at path. Start creates the binding, and the data
 * context it returns is kept so that OnDestroy can remove it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Peppermint.DataBinding
{
	[Binder]
	[RequireComponent(typeof(Image))]
	[AddComponentMenu("Peppermint/Data Binding/Binder/UI/FillAmount Binder")]
	public class FillAmountBinder : MonoBehaviour
	{
		public string path;

		private IBinding binding;
		private IDataContext dataContext;

		void Start()
		{
			CreateBinding();
		}

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
        }

        private void CreateBinding()
        {
            // If no Image is present, an error is logged and no binding or data context is
            // created.
            Image image = GetComponent<Image>();
			if (image == null)
			{
				Debug.LogError("Require Image Component", gameObject);
				return;
			}
			binding = new Binding(path, image, "fillAmount");
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }
    }
}
