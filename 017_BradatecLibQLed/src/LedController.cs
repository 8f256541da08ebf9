using System;
using System.Collections.Generic;
using System.IO;
using Bradatec.LibQLed.Plugins;
using System.Drawing;
using System.Linq;

namespace Bradatec.LibQLed
{
    /// <summary>
    /// Wraps one native adapter handle. Open creates it, and Close or Dispose releases it. Static
    /// members query the library itself rather than any adapter.
    /// </summary>
    public class LedController : IDisposable
    {
        internal IntPtr _handle;
        private PlaybackMode _mode;
        /// <summary>
        /// The library inventory is static, so it is fetched once per process and shared by every
        /// controller. It is filled on first use of either static property.
        /// </summary>
        private static bool _inventoryDone = false;
        private static QLedInventory_t _apiInventory;
        private QLedAdapterInventory_t _deviceInventory;

        /// <summary>
        /// Retrieves the result latest operation performed.
        /// </summary>
        public LibQLedResultCode LastError
        {
            get
            {
                // Reads the native last-error value for this handle and casts it to the enum. A
                // value not listed in the enum is still returned as its number.
                return ((LibQLedResultCode)(Native.qlcGetLastError(_handle)));
            }
        }

        /// <summary>
        /// Gets the version of the QLED API.
        /// </summary>
        public static Version APILibraryVersion
        {
            get
            {
                // The flag is set only after a successful query, so a failed query is retried on
                // the next access instead of leaving the cache empty.
                if (!_inventoryDone)
                {
                    int result = Native.qlcGetInventory(out _apiInventory);
                    if (LibQLedResult.IsError(result))
                        throw new LedLibraryException(result);
                    _inventoryDone = true;
                }
                // lib_version is a ulong; only the low 32 bits reach ToVersion. Example:
                // 0x0000000101020304 becomes 0x01020304.
                return LibUtils.ToVersion((uint)(_apiInventory.lib_version & 0xffffffff));
            }
        }

        /// <summary>
        /// Gets the name of the QLED API.
        /// </summary>
        public static string APILibraryName
        {
            get
            {
                if (!_inventoryDone)
                {
                    int result = Native.qlcGetInventory(out _apiInventory);
                    if (LibQLedResult.IsError(result))
                        throw new LedLibraryException(result);
                    _inventoryDone = true;
                }
                return LibUtils.FromCString(_apiInventory.lib_name);
            }
        }

        /// <summary>
        /// Gets or sets the the playback mode where LED adapter can work on.
        /// </summary>
        public PlaybackMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // The native call runs first, and _mode changes only if it succeeds, so the getter
                // always reports the last mode the adapter accepted.
                int result = Native.qlcSetPlaybackMode(_handle, (int)value);
                if (LibQLedResult.IsError(result))
                    throw new LedLibraryException(result);
                _mode = value;
            }
        }

        /// <summary>
        /// Gets an instance of <see cref="Bradatec.LibQLed.PatternHandler"/> to handle AutoPatterns.
        /// </summary>
        public PatternHandler AutoPatterns { get; private set; }

        /// <summary>
        /// Gets an instance of <see cref="Bradatec.LibQLed.PatternHandler"/> to handle FlashPatterns.
        /// </summary>
        public PatternHandler FlashPatterns { get; private set; }

        /// <summary>
        /// Gets the model of the LED adapter.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return LibUtils.FromCString(_deviceInventory.board_name);
            }
        }

        /// <summary>
        /// Gets the device type of the main microcontroller of the LED adapter.
        /// </summary>
        public string MicrocontrollerType
        {
            get
            {
                return LibUtils.FromCString(_deviceInventory.micro_type);
            }
        }

        /// <summary>
        /// Gets the manufacturer of the main microcontroller of the LED adapter.
        /// </summary>
        public string MicrocontrollerManufacturer
        {
            get
            {
                return LibUtils.FromCString(_deviceInventory.micro_vendor);
            }
        }

        /// <summary>
        /// Gets the ID of the main microcontroller of the LED adapter.
        /// </summary>
        public byte[] MicrocontrollerSignature
        {
            get
            {
                // Returns a fresh copy of the 16-byte signature so callers cannot alter the cached
                // inventory.
                byte[] arr = new byte[16];
                Array.Copy(_deviceInventory.micro_sign, arr, arr.Length);
                return arr;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the microcontroller supports firmware boot process.
        /// </summary>
        public bool MicrocontrollerCanBoot
        {
            get
            {
                // Only bit 0 carries the flag; the other bits are ignored.
                return (_deviceInventory.micro_bootable & 1) > 0;
            }
        }

        /// <summary>
        /// Gets the maximum number of supported LED channels.
        /// </summary>
        public int MaxChannels
        {
            get
            {
                return _deviceInventory.channels;
            }
        }

        /// <summary>
        /// Gets the maximum number of supported pixels per channel.
        /// </summary>
        public int TotalLeds
        {
            get
            {
                return _deviceInventory.max_pxls;
            }
        }

        /// <summary>
        /// Gets the maximum number of driveable leds from automatic playback engine.
        /// </summary>
        public int AutoPatternMaxDrivenPixels
        {
            get
            {
                return _deviceInventory.auto_pxls;
            }
        }

        /// <summary>
        /// Play a pattern on the connected equipment.
        /// </summary>
        /// <param name="p">A <see cref="Pattern"/> to be played.</param>
        public void Play(Pattern p)
        {
            // A pattern can only be played on the controller whose handle produced it; any other
            // controller throws.
            if(p._sourceDev != _handle)
                throw new System.InvalidOperationException();

            int result = Native.qlcPlayPattern(p._handle);
            if (LibQLedResult.IsError(result))
                throw new LedLibraryException(result);
        }

        /// <summary>
        /// Stops the execution of the specified pattern.
        /// </summary>
        /// <param name="p"><see cref="Pattern"/> to stop.</param>
        public void Stop(Pattern p)
        {
            if (p._sourceDev != _handle)
                throw new System.InvalidOperationException();

            int result = Native.qlcStopPattern(p._handle);
            if (LibQLedResult.IsError(result))
                throw new LedLibraryException(result);
        }

        /// <summary>
        /// Sends a specialized request to the connected adapter and returns its specific answer.
        /// </summary>
        public T RequestToAdapter<T>(ILedControl<T> controlRequest)
        {
            // The same unmanaged buffer is passed in and read back, so the adapter's answer is
            // whatever it wrote into the payload. Only a negative return counts as an error here.
            var arg = controlRequest.ConvertToPayload();
            var retVal = Native.qlcDevCtl(_handle, controlRequest.ControlCode, arg, controlRequest.PayloadSize);
            if (retVal < 0)
                throw new LedLibraryException(retVal);

            return controlRequest.ConvertToContent(arg);
        }

        /// <summary>
        /// Saves a pattern in the flash memory.
        /// </summary>
        /// <param name="p">A <see cref="Pattern"/> to save in the FlashPattern list.</param>
        /// <param name="index">Position where to locate the pattern in the array.</param>
        public void Store(Pattern p, int index)
        {
            // Checks run in order: null, then custom pattern, then a negative index. The upper
            // bound of index is left to the native call.
            if (p == null)
                throw new ArgumentNullException();

            if (!p.IsCustomPattern)
                throw new NotSupportedException();

            if (index < 0)
                throw new ArgumentException();

            var result = Native.qlcStorePattern(_handle, p._handle, index);
            if (LibQLedResult.IsError(result))
                throw new LedLibraryException(result);
        }

        /// <summary>
        /// Gets a value indicating whether the flash memory can save multiple <see cref="Pattern"/>.
        /// </summary>
        public bool SupportsPlaylists
        {
            get
            {
                // Only bit 0 marks playlist support.
                return (this._deviceInventory.supp_playlist & 1) > 0;
            }
        }

        /// <summary>
        /// Gets the maximum number of Bytes that can be saved in the flash memory.
        /// </summary>
        public ulong FlashMemoryBytes
        {
            get
            {
                // flash_size is in Mbit: Mbit to bits, then bits to bytes. Example: 16 Mbit gives
                // 16 * 1048576 / 8 = 2097152 bytes. The ulong arithmetic cannot overflow for a
                // ushort input.
                return _deviceInventory.flash_size * 1024ul * 1024ul / 8ul;
            }
        }

        /// <summary>
        /// Gets a list of the supported devices.
        /// </summary>
        public IEnumerable<SupportedDevice> SupportedDevices
        {
            get
            {
                List<SupportedDevice> v = new List<SupportedDevice>();
                // Only bytes that match a defined SupportedDevice are kept. A 255 byte stops the
                // scan, but it is checked after the add, so it is still returned.
                foreach (byte b in this._deviceInventory.supp_devices)
                {
                    if (Enum.IsDefined(typeof(SupportedDevice), b))
                        v.Add((SupportedDevice)b);
                    if (b == 255)
                        break;
                }
                return v;
            }
        }
        /// <summary>
        /// Gets the firmware version of the microcontroller.
        /// </summary>
        public Version MicrocontrollerFWVersion
        {
            get
            {
                return LibUtils.ToVersion(_deviceInventory.fw_rev);
            }
        }

        /// <summary>
        /// Gets the protocol version of the microcontroller.
        /// </summary>
        public Version ProtocolVersion
        {
            get
            {
                return LibUtils.ToVersion(_deviceInventory.protocol_rev);
            }
        }

        /// <summary>
        /// Gets the version of library that addresses the device.
        /// </summary>
        public Version DeviceLibraryVersion
        {
            get
            {
                return LibUtils.ToVersion(_deviceInventory.lib_version);
            }
        }

        /// <summary>
        /// Gets the name of the library that addresses the device.
        /// </summary>
        public string DeviceLibraryName
        {
            get
            {
                return LibUtils.FromCString(_deviceInventory.lib_name);
            }
        }
        /// <summary>
        /// Pre-fetches device data for a given device.
        /// </summary>
        /// <param name="deviceName">The id device string used by qlcOpen().</param>
        public static void PrefetchDeviceData(string deviceName)
        {
            // The same device string must be passed to ReleasePrefetchedDeviceData. The native
            // result is not checked.
            Native.qlcInit(LibUtils.ToCString(deviceName));
        }


        /// <summary>
        /// Releases all pre-fetched device data.
        /// </summary>
        /// <param name="deviceName">The id device string used by qlcOpen().</param>
        public static void ReleasePrefetchedDeviceData(string deviceName)
        {
            Native.qlcShutdown(LibUtils.ToCString(deviceName));
        }

        internal LedController(string deviceName)
        {
            // The native open reports failure as -1. The test branches on pointer width because
            // IntPtr.ToInt32 throws OverflowException for values that do not fit in 32 bits.
            _handle = Native.qlcOpen(LibUtils.ToCString(deviceName));
            if (((Native.IsX86) && (_handle.ToInt32() == -1)) || (!Native.IsX86 && (_handle.ToInt64() == -1)))
                throw new IOException();

            _deviceInventory = new QLedAdapterInventory_t();
            // The inventory must be read before the pattern handlers are built, because auto_num
            // comes from it.
            int result = Native.qlcGetAdapterInventory(this._handle, out this._deviceInventory);
            if (LibQLedResult.IsError(result))
                throw new LedLibraryException(result);

            // Goes through the Mode setter so the adapter and _mode agree from the start; a
            // rejected mode throws here.
            Mode = PlaybackMode.Host;

            // auto_num of 0 means the auto engine is disabled. Flash patterns get no count from
            // the inventory, so null is passed.
            int autoNum = (int)_deviceInventory.auto_num;
            AutoPatterns = new PatternHandler(this._handle, autoNum, Native.qlcGetAutoPattern);
            FlashPatterns = new PatternHandler(this._handle, null, Native.qlcGetFlashPattern);
        }

        /// <summary>
        /// Open connection to one attached LED adapter.
        /// </summary>
        /// <param name="deviceName">The device identification string for provider (optional)</param>
        /// <returns>A <see cref="LedController"/> instance which reppresents the connection.</returns>
        public static LedController Open(string deviceName)
        {
            return new LedController(deviceName);
        }

        /// <summary>
        /// Gets the state of the flash memory in the LED adapter.
        /// </summary>
        /// <returns>A <see cref="FlashInfo"/> instance.</returns>
        public FlashInfo ReadFlashData()
        {
            QLedFlashInfo_t info = new QLedFlashInfo_t();
            int result = Native.qlcGetFlashInfo(_handle, out info);

            if (LibQLedResult.IsError(result))
                throw new LedLibraryException(result);

            return new FlashInfo(info);
        }

        /// <summary>
        /// Enqueues a single frame to be shown by the device ASAP.
        /// </summary>
        /// <param name="scene">A collection of <see cref="LedInfo" /> that aggregate a "Color" and a list of integers to assign multiple LEDs with the same color.</param>
        public void Write(IEnumerable<LedInfo> scene)
        {
            // pixels counts LedInfo elements, not bytes. Example: three elements give pixels = 3,
            // whatever the length of their Raw data. An empty scene sends an empty array with zero
            // pixels.
            int result;
            uint pixels = 0;
            List<byte> leds = new List<byte>();
            foreach (LedInfo element in scene)
            {
                leds.AddRange(element.Raw);
                pixels++;
            }
            result = Native.qlcWriteFrame(this._handle, leds.ToArray(), pixels);
            if (LibQLedResult.IsError(result))
                throw new LedLibraryException(result);
        }

        public void Flush()
        {
            int result = Native.qlcFlush(this._handle);
            if (LibQLedResult.IsError(result))
            {
                throw new LedLibraryException(result);
            }
        }

        /// <summary>
        /// Closes a connection to LED adapter.
        /// </summary>
        public void Close()
        {
            // Zeroing the handle makes Close callable more than once without closing twice.
            if (_handle != IntPtr.Zero)
            {
                Native.qlcClose(_handle);
                _handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Dispose only closes the adapter; patterns and requests are not released here.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}
