/*
 * Response for a cabinet session: a cash amount, a token, management lookup fields, and an untyped
 * session object.
 */
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public class CabinetSessionAnswer : Response
    {
        public int cash;
        public string token;
        public string look_for_management;
        public string look_for_management_type;
        public object look_for_management_id;
        public object session;
    }
}
