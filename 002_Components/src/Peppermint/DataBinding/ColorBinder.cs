/*
 * Binds the color property of a UI Graphic on this object to the source at path. The Graphic is
 * checked at runtime; if it is missing, an error is logged and no binding is made. OnDestroy
 * removes the binding from the stored data context.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Peppermint.DataBinding
{
	[Binder]
	[AddComponentMenu("Peppermint/Data Binding/Binder/UI/Color Binder")]
	public class ColorBinder : MonoBehaviour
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
            Graphic graphic = GetComponent<Graphic>();
            if (graphic == null)
            {
                Debug.LogError("Require UI.Graphic Component", gameObject);
                return;
            }
            // "color" is the name of the Graphic property that the binding writes.
            binding = new Binding(path, graphic, "color");
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }
    }
}
