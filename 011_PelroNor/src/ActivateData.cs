/*
 * Six public string fields: app and agent names and versions, serial number, Windows updates.
 */
namespace PelroNor
{
    public class ActivateData
    {
        public string app_name;
        public string agent_app_name;
        public string version;
        public string agent_version;
        public string serial_number;
        public string windows_updates;
    }
}
