/*
 * Notification payload classes. Name and command strings are kept as received, and properties
 * marked JsonIgnore convert them to enums on demand. An extension method gives display text for a
 * disable code. JsonIgnore here comes from System.Text.Json, so only that serializer skips the
 * computed properties.
 */
using System;
using System.Text.Json.Serialization;
using com.telbeno.cabinet.model;


namespace com.telbeno.cabinet.network
{
    public class GenericNotification
    {
        public string name;
        public string[] titles;
        
        [JsonIgnore]
        public GenericNotificationType? nameEnum
        {
            get
            {
                // Names match exactly and case-sensitively. Each of the eight listed names maps to
                // its enum value, while any other text or a null name returns null; for example,
                // "site_open" gives null.
                switch (name)
                {
                    case "START_DROP":
                        return GenericNotificationType.START_DROP;
                    case "COMPLETE_DROP":
                        return GenericNotificationType.COMPLETE_DROP;
                    case "FORCE_LOGOUT":
                        return GenericNotificationType.FORCE_LOGOUT;
                    case "SITE_OPEN":
                        return GenericNotificationType.SITE_OPEN;
                    case "SITE_CLOSED":
                        return GenericNotificationType.SITE_CLOSED;
                    case "PLAYER_SESSION_CHANGE":
                        return GenericNotificationType.PLAYER_SESSION_CHANGE;
                    case "GET_LOBBY_INFO":
                        return GenericNotificationType.GET_LOBBY_INFO;
                    case "QUARTER_OPENING":
                        return GenericNotificationType.QUARTER_OPENING;
                    default:
                        return null;
                }
            }
        }
    }

    public class RequestSoftwareCommandNotification
    {
        public int id_pos;
        public int id_gaming_device_installation;
        public string command;
        public string data1;

        [JsonIgnore]
        public TerminalCommand? commandEnum
        {
            get
            {
                if(command == null)
                {
                    return null;
                }

                // Enum.TryParse is case-sensitive here and also accepts numeric text, so "5"
                // parses to the value 5 even when no member has it.
                if(Enum.TryParse(command, out TerminalCommand result))
                {
                    return (TerminalCommand?) result;
                } else
                {
                    return null;
                }
            } set
            {
                // Setting null clears command. Otherwise the nullable's ToString gives the member
                // name, so setting a defined member and then getting it returns the same value.
                command = value.HasValue ? value.ToString() : null;
            }
        }
    }

    public static class Extension
    {
        public static string AsReasonString(this TerminalDisabledCode code)
        {
            // Any undefined value, for example (TerminalDisabledCode)7, returns "INVALID".
            switch (code)
            {
                case TerminalDisabledCode.MANUAL:
                    return "Disabled manually";
                case TerminalDisabledCode.DROP:
                    return "Performing drop";
                case TerminalDisabledCode.SYSTEM:
                    return "Disabled by Server";
                default:
                    return "INVALID";
            }
        }
    }

    public class TerminalDisableNotification
    {
        public string serial_number;
        /// <summary>
        /// enabled is an int rather than a bool. disable_code is the typed code, and disable_reason
        /// is free text.
        /// </summary>
        public int enabled;
        public TerminalDisabledCode disable_code;
        public string disable_reason;
    }  
}
