/*
 * Maps each value that is kept in both the registry and secure storage to the SecureStorageKey it
 * is stored under. PersistedInNVRAMandRegistryValue takes such a key as its address. Each set of
 * that value writes the registry, then writes secure storage at path NVRAM under this key.
 */
using com.telbeno.common.meters;

namespace com.telbeno.cabinet.io.Persistence
{
    /// <summary>
    /// Where each value kept in both the registry and secure storage lives in secure storage.
    /// </summary>
    public static class GlobalDefs
    {
        /// <summary>
        /// FileStorage stores a value at path + "/" + the key member's name, so
        /// AES_ADDRESS_SITE_SERIAL_NUMBER at path NVRAM lands at "NVRAM/SERIAL". Renaming an enum
        /// member therefore moves where its value is stored.
        /// </summary>
        public const SecureStorageKey AES_ADDRESS_APP_BUILD = SecureStorageKey.BUILD;
        public const SecureStorageKey AES_ADDRESS_APP_NAME = SecureStorageKey.APP_NAME;
        public const SecureStorageKey AES_ADDRESS_APP_VERSION = SecureStorageKey.VERSION;
        /// <summary>
        /// The constant's name and its key's name differ in places, as here with the bill sequence
        /// stored under NEXT_VOUCHER_TOKEN. The key, not the constant's name, decides where the
        /// value lives.
        /// </summary>
        public const SecureStorageKey AES_ADDRESS_BILL_SEQUENCE = SecureStorageKey.NEXT_VOUCHER_TOKEN;
        public const SecureStorageKey AES_ADDRESS_BUNDLES_URLLIST = SecureStorageKey.BUNDLES_URL;
        public const SecureStorageKey AES_ADDRESS_CASHOUT_TICKET_COLLECTED_IN_SERVER = SecureStorageKey.CASHOUT_TICKET_CONFIRMED_IN_SERVER;
        public const SecureStorageKey AES_ADDRESS_DEPLOY_TIMESTAMP = SecureStorageKey.DEPLOY;
        public const SecureStorageKey AES_ADDRESS_DEVICE_ID = SecureStorageKey.DEVICE_ID;
        public const SecureStorageKey AES_ADDRESS_DISTRIBUTOR_URL = SecureStorageKey.DISTRIBUTOR_URL;
        public const SecureStorageKey AES_ADDRESS_JACKPOT_COLLECTED_IN_SERVER = SecureStorageKey.JACKPOT_TICKET_CONFIRMED_IN_SERVER;
        public const SecureStorageKey AES_ADDRESS_JACKPOT_SEQUENCE = SecureStorageKey.NEXT_JACKPOT_TOKEN;
        public const SecureStorageKey AES_ADDRESS_LAST_DROP_ID = SecureStorageKey.LAST_DROP_TIME;
        public const SecureStorageKey AES_ADDRESS_PENDING_JACKPOT_TICKET_PRINT = SecureStorageKey.PENDING_JACKPOT_TICKET_PRINT;
        public const SecureStorageKey AES_ADDRESS_PENDING_SESSION_BILLCOLLECTED = SecureStorageKey.PENDING_SESSION_POST_TICKET_CONFIRMATION;
        public const SecureStorageKey AES_ADDRESS_PIX_HARDWARE_ID = SecureStorageKey.PIX_HARDWARE_ID;
        public const SecureStorageKey AES_ADDRESS_PIX_TERMINAL_ID = SecureStorageKey.PIX_TERMINAL_ID;
        public const SecureStorageKey AES_ADDRESS_SESSION = SecureStorageKey.PENDING_SESSION;
        public const SecureStorageKey AES_ADDRESS_SITE_SECURITY_KEY = SecureStorageKey.SECURITY_KEY;
        public const SecureStorageKey AES_ADDRESS_SITE_SERIAL_NUMBER = SecureStorageKey.SERIAL;
        public const SecureStorageKey AES_ADDRESS_TOKEN_BILLCOLLECTED_IN_SERVER = SecureStorageKey.TICKET_CONFIRMED_IN_SERVER;
        public const SecureStorageKey AES_ADDRESS_TPM = SecureStorageKey.HARDDISK_MANUFACTURER_SERIAL;
        /// <summary>
        /// Because these are const, each value is copied into every assembly that uses it when that
        /// assembly is built. A changed mapping takes effect only after those assemblies are
        /// rebuilt.
        /// </summary>
        public const SecureStorageKey AES_KEY_ADDRESS_ALIAS = SecureStorageKey.ALIAS;
        public const SecureStorageKey AES_KEY_ADDRESS_BUNDLES_URLLIST_IN_AESREGION = SecureStorageKey.BUNDLES_URL_SENT_BY_SERVER;
        public const SecureStorageKey AES_KEY_ADRESS_SITE_CONFIG = SecureStorageKey.CURRENT_SITE_CONFIG;
        public const SecureStorageKey AES_KEY_CACHED_PLAY_SUMMARY = SecureStorageKey.LAST_PLAY_SUMMARY;
    }
}
