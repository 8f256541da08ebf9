/*
 * Declares managed mirrors of native DirectPCI structures so they can be passed through platform
 * invoke: board identification, events, hardware profiles, I2C request buffers, e2 parameters,
 * event masks, and PUC attribute, event and password records. Most are plain sequential structs
 * whose field order is their native layout, so fields must not be reordered or retyped without
 * matching the native side. Two structs use explicit layout to overlay several views on the same
 * bytes. Fixed-size arrays get their inline sizes through MarshalAs or fixed buffers.
 */
namespace DirectPCI {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Under the default sequential layout and Ansi character set, the two string fields marshal as
    /// pointers to null-terminated ANSI strings, not as inline characters.
    /// </summary>
    public struct dpci_board_id_struct {
        
        public int board_code;
        
        public string board_name;
        
        public string board_tag;
        
        public ushort dpci_vid;
        
        public ushort dpci_did;
        
        public ushort rb_vid;
        
        public ushort rb_did;
    }
    
    public struct dpci_event_struct {
        
        public uint de_type;
        
        public dpci_event_struct._de_data_union de_data;
        
        public ulong de_ts;
        
        /// <summary>
        /// Marshalled as exactly 32 bytes inline in the struct, so the native field is a fixed
        /// 32-byte array rather than a pointer.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=32)]
        public byte[] de_ts_str;
        
        public ulong de_ts_delta;

        /// <summary>
        /// Both members start at offset 0 and share storage, so the union is as large as its bigger
        /// member and writing one member overwrites the bytes of the other; nothing inside the
        /// union records which member was last written.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Explicit, Pack=16)]
        public struct _de_data_union {
            
            [FieldOffsetAttribute(0)]
            public dio_event_struct io_event;
            
            [FieldOffsetAttribute(0)]
            public idevent_struct idlp_event;
        }
    }
    
    public struct dpci_hardware_profile_struct {
        
        public ushort dpci_vendor_id;
        
        public ushort dpci_device_id;
        
        public ushort dpci_rev;
        
        public ushort rb_vendor_id;
        
        public ushort rb_device_id;
        
        public UInt32 board_code;
    }

    public struct dpci_i2c_cmdbuf_struct {
        
        public int bus;
        
        public int speed_hz;
        
        public int options;
        
        public int attempts;
        
        public int result;
        
        /// <summary>
        /// Eight length bytes are carried inline in the struct.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=8)]
        public byte[] segment_lengths;
        
        /// <summary>
        /// Only one byte is marshalled inline; any further elements of the managed array are not
        /// copied by default marshalling.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1)]
        public byte[] buffer;
    }

    public struct dpci_i2c_rwbuf_struct {
        
        public int bus;
        
        public int slave;
        
        public int speed_hz;
        
        public int options;
        
        public int attempts;
        
        public int result;
        
        public int pagesize;
        
        public int offset;
        
        public int count;
        
        /// <summary>
        /// Same one-byte inline size as the command buffer's data field, so only the first element
        /// crosses the boundary.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1)]
        public byte[] buf;
    }

    public struct e2_parameters_struct {
        
        public int size;
        
        public int bus;
        
        public int slave;
        
        public int speed_hz;
        
        public int options;
        
        public int pagesize;
        
        public int addr_len;
    }

    public struct event_mask_struct {
        
        public uint er_type;
        
        public uint int_mask;
        
        public uint edge_state;
        
        public uint autoconfig_edge;
    }

    public struct idevent_struct {
        
        public byte eventcode;
        
        public byte year;
        
        public byte month;
        
        public byte day;
        
        public byte hour;
        
        public byte min;
        
        public byte sec;
    }

    public struct puc_async_struct {
        
        public int dpa_async;
        
        public int dpa_progress;
        
        public int dpa_progress_max;
        
        public int dpa_result;
    }
    
    public struct puc_attributes_struct {
        
        public byte dpa_id;
        
        public string dpa_name;
        
        public byte dpa_sacl;
        
        public byte dpa_type;
        
        public byte dpa_size;
        
        /// <summary>
        /// Three min/max/current triples at 32, 16 and 8 bits; they are separate fields, not an
        /// overlay, so all three occupy space in the struct.
        /// </summary>
        public u_longs_struct values_long;
        
        public u_words_struct values_word;
        
        public u_bytes_struct values_byte;
        
        public byte[] values_raw;
        
        public struct u_bytes_struct {
            
            public byte minval;
            
            public byte maxval;
            
            public byte curval;
        }
        
        public struct u_longs_struct {
            
            public uint minval;
            
            public uint maxval;
            
            public uint curval;
        }
        
        public struct u_words_struct {
            
            public ushort minval;
            
            public ushort maxval;
            
            public ushort curval;
        }
    }

    public struct puc_event_struct {
        
        public byte dpe_eventcode;
        
        public byte dpe_eventvalue;
    }

    public struct puc_password_struct {
        
        public byte dpp_level;
        
        public string dpp_password;
    }
    
    /// <summary>
    /// Gives three views of the same 8 bytes: the parsed parts, a 64-bit number and a raw byte
    /// array.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Explicit, Pack=16)]
    public struct serial_struct {
        
        [FieldOffsetAttribute(0)]
        public serial_struct.de_data data;
        
        [FieldOffsetAttribute(0)]
        public ulong number;
        
        /// <summary>
        /// Fixed buffers need an unsafe context and are stored inline, unlike a managed byte[]
        /// reference.
        /// </summary>
        [FieldOffsetAttribute(0)]
        public unsafe fixed byte chars[8];
        
        /// <summary>
        /// 1 family byte, 6 serial bytes and 1 check byte total 8, matching the ulong and chars
        /// overlays; on a little-endian machine family is the lowest byte of number and check the
        /// highest, e.g. family 0x01 with all else zero reads as number 1.
        /// </summary>
        public struct de_data {
            
            public byte family;
            
            public unsafe fixed byte serial[6];
            
            public byte check;
        }
    }
}
