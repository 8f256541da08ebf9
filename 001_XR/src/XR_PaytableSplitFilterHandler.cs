/*
 * Applies the same FormId substring filter as XR_PaytableFilterHandler to PaytableSplitValues
 * entries, through the shared base Update.
 */
namespace XR
{

    public class XR_PaytableSplitFilterHandler : XR_PaytableFilterHandlerBase<PaytableSplitValues>
    {

        public XR_PaytableSplitFilterHandler(string formIDFilter) : base(formIDFilter)
        {
        }

        protected override bool PaytableValidation(PaytableSplitValues paytable)
        {
            return paytable.FormId.Contains(formIDFilter);
        }
    }
}
