/*
 * Lets a string call StringUtil.toSimpleForm directly as an extension method.
 */
namespace com.telbeno.common.utils
{
    public static class StringUtilExtensions
    {
        public static string toSimpleForm(this string tmp)
        {
            return StringUtil.toSimpleForm(tmp);
        }
    }
}
