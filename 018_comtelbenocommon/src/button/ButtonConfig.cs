/*
 * Serializable button settings, with one ButtonInfo entry per button.
 */
using com.telbeno.common.model;
using Newtonsoft.Json;
using System;

namespace com.telbeno.common.button
{
    public class ButtonConfig
    {
        public ButtonInfo[] buttons;
    }

    public class ButtonInfo
    {
        public int port;
        public int bit;
        public String name;
        /// <summary>
        /// This value is parsed from name on every read and left out of JSON. A name that is not a
        /// ButtonEnum member throws.
        /// </summary>
        [JsonIgnore]
        public ButtonEnum buttonEnum { get { return (ButtonEnum)Enum.Parse(typeof(ButtonEnum), name); } }
        public ButtonAction action;

        public bool enabled;
    }
}
