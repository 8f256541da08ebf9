/*
 * Keeps only the PaytableValues entries whose FormId contains the filter string given at
 * construction, using the base class's Update.
 */
namespace XR
{

    public class XR_PaytableFilterHandler : XR_PaytableFilterHandlerBase<PaytableValues>
    {

        public XR_PaytableFilterHandler(string formIDFilter) : base(formIDFilter)
        {
        }

        protected override bool PaytableValidation(PaytableValues paytable)
        {
            return paytable.FormId.Contains(formIDFilter);
        }
    }
}
