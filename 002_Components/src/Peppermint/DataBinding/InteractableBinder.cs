/*
 * Binds a value at path to the interactable state of several Selectables. The binding writes to
 * this component's Interactable property, which passes the value on to every target. OnDestroy
 * removes the binding.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Peppermint.DataBinding
{
	[Binder]
	[AddComponentMenu("Peppermint/Data Binding/Binder/UI/Interactable Binder")]
	public class InteractableBinder : MonoBehaviour
	{
		public string path;
        public Selectable[] targets;

		private IBinding binding;
        private IDataContext dataContext;
		/// <summary>
		/// Write-only. Each element of targets gets the same value; an empty array changes nothing.
		/// </summary>
		public bool Interactable
		{
			set
			{
				foreach (var target in targets)
				{
                    target.interactable = value;
                }
			}
		}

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
			binding = new Binding(path, this, "Interactable");
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }
    }
}
