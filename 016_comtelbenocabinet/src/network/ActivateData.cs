/*
 * Activation payload: the cabinet model's serial number, security key, app name, version and
 * checksum, plus a status and a notification list supplied by the caller.
 */
using com.telbeno.common.network;
using com.telbeno.common.utils;
using Meleagre.Network;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.telbeno.cabinet.network
{
    public class ActivateData
    {
        public string serial_number;
        public string security_key;
        public string app_name;
        public string version;
        public CabinetStatusAnswer status;
        public string[] notification_requests;
        public string checksum;

        /// <summary>
        /// The values are read from Cabinet.model once, here. The model must therefore be filled
        /// before construction, and later changes to the model are not reflected in this object.
        /// </summary>
        public ActivateData(CabinetStatusAnswer status, string[] notificationsEnabled)
        {
            security_key = Cabinet.model.security_key.Value;
            serial_number = Cabinet.model.serial_number.Value;
            notification_requests = notificationsEnabled;
            app_name = Cabinet.model.app_name.Value;
            version = Cabinet.model.version.Value;
            checksum = Cabinet.model.currentChecksum;
            this.status = status;
        }
    }
}
