/*
 * Substitutes plain substring keys in a template with each stored value's ToString, one key after
 * another in dictionary order. For example, Str "Hi NAME" with Set("NAME", "Bob") gives "Hi Bob";
 * a null value makes ToString throw.
 */
using System.Collections.Generic;

namespace com.telbeno.common.utils
{
    using System.Linq;

    public class StringFormatter
    {
        public string Str { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
        public StringFormatter(string p_str)
        {
            this.Str = p_str;
            this.Parameters = new Dictionary<string, object>();
        }

        public void Set(string key, object val)
        {
            Parameters[key] = val;
        }

        public override string? ToString()
        {
            return Parameters.Aggregate(this.Str, (current, parameter) => current.Replace(parameter.Key, parameter.Value.ToString()));
        }
    }
}
