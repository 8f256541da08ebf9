/*
 * HTTP methods and route templates. NetworkRouteConfig pairs a method with a template text. create
 * gives a new NetworkRoute with its own StringFormatter, which takes values by parameter name.
 */
using System;

namespace com.telbeno.common.network
{
    public enum RequestMethod
    {
        GET,
        POST
    }

    public class NetworkRoute
    {
        public NetworkRouteConfig config;
        private utils.StringFormatter formatter;

        public NetworkRoute(NetworkRouteConfig pConfig)
        {
            this.config = pConfig;
            formatter = new utils.StringFormatter(config.route);
        }

        public NetworkRoute SET(String parameter, int value)
        {
            return SET(parameter, Convert.ToString(value));
        }

        /// <summary>
        /// The name is wrapped in braces before reaching the formatter, so SET("id", 7) passes
        /// "{id}" and "7". Returns this so calls can be chained.
        /// </summary>
        public NetworkRoute SET(String parameter, String value)
        {
            this.formatter.Set("{" + parameter + "}", value);
            return this;
        }

        public override string ToString()
        {
            return this.formatter.ToString();
        }
    }

    public class NetworkRouteConfig
    {
        public RequestMethod method;
        public string route;

        public NetworkRouteConfig(RequestMethod pMethod, String pRoute)
        {
            this.method = pMethod;
            this.route = pRoute;
        }

        /// <summary>
        /// Each call makes a new route with its own formatter, so values set for one request stay
        /// off the others.
        /// </summary>
        public NetworkRoute create()
        {
            return new NetworkRoute(this);
        }
    }
}
