/*
 * Carries crystal and gold amounts from fields 1 and 2, and invoking it hands the whole event to
 * the currency view model.
 */
using Hope.Common.Protocol;

namespace Components.Events
{
    public class CurrencyUpdated : EventComponent
    {
        [NetworkDataMemberAttribute(Code = 1)]
        public int Crystal { get; set; }
        [NetworkDataMemberAttribute(Code = 2)] 
        public int Gold { get; set; }
        
        public override void Invoke()
        {
            CurrencyViewModel.Instance.OnCurrencyUpdated(this);
        }
    }
}
