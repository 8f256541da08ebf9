// Stands in for System.Web.Helpers.Json of ASP.NET Web Pages, whose package does not restore here.
using Newtonsoft.Json;

namespace System.Web.Helpers
{
    public static class Json
    {
        /// <summary>
        /// Parses JSON text into an object whose members can be read dynamically.
        /// </summary>
        public static dynamic Decode(string value)
        {
            return JsonConvert.DeserializeObject(value);
        }
    }
}
