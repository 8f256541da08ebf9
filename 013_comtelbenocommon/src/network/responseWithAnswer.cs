/*
 * Response that also carries a typed answer array, which Json.NET maps by the field's name.
 */
namespace com.telbeno.common.network
{
    public class ResponseWithAnswer<T> : Response
    {
        public T[] answer;
    }
}
