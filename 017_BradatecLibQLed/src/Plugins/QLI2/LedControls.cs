/*
 * Builds the payloads for one adapter family's device control requests. LedModeInfo pairs a
 * channel with its LED type. ChannelConfiguration packs a channel's SPI or one-wire settings into
 * one byte, plus three one-wire timing bytes. Each request class fixes a control code and hands
 * its struct to LedControlRequest for LedController.RequestToAdapter. Get requests fill in only
 * the channel and read back whatever the call wrote through Content.
 */
using System;

#pragma warning disable 1591

namespace Bradatec.LibQLed.Plugins.QLI2
{
    public enum LedControlMode : byte
    {
        SPI = 0,
        OneWire = 1,
        Reserved = 2
    }

    /// <summary>
    /// Two bytes in declaration order, so the payload size is 2; Type holds a LedControlMode as its
    /// byte value.
    /// </summary>
    public struct LedModeInfo
    {
        public byte Channel;
        public byte Type;

        public LedModeInfo(byte channel, LedControlMode type)
        {
            Channel = channel;
            Type = (byte)type;
        }

        /// <summary>
        /// Used by GetLedTypeRequest, which names only the channel; Type starts at 0, the SPI
        /// value, until the call overwrites it.
        /// </summary>
        internal LedModeInfo(byte channel)
        {
            Channel = channel;
            Type = 0;
        }
    }

    /// <summary>
    /// Five bytes marshalled in declaration order. ConfigurationParameters uses bit 0 for SPI
    /// phase, bit 1 for polarity, bits 2-3 for speed and bits 4-7 for one-wire interframe. Each
    /// property changes only its own bits.
    /// </summary>
    public struct ChannelConfiguration
    {
        public byte Channel;
        public byte ConfigurationParameters;
        public byte OneWireLogic0Time;
        public byte OneWireLogic1Time;
        public byte OneWireTotalTime;

        public byte SPIPhase
        {
            get
            {
                return (ConfigurationParameters & 0x01) > 0 ? (byte)1 : (byte)0;
            }
            set
            {
                if (value > 1)
                    throw new ArgumentOutOfRangeException("Range accepted: 0-1");
                // Clears bit 0 and ORs in the new value, so 0x0D with phase 0 becomes 0x0C.
                ConfigurationParameters = (byte)((ConfigurationParameters & ~0x01) | value);
            }
        }

        public byte SPIPolarity
        {
            get
            {
                return (ConfigurationParameters & 0x02) > 0 ? (byte)1 : (byte)0;
            }
            set
            {
                if (value > 1)
                    throw new ArgumentOutOfRangeException("Range accepted: 0-1");
                ConfigurationParameters = (byte)((ConfigurationParameters & ~0x02) | value << 1);
            }
        }

        public byte Speed
        {
            get
            {
                return (byte)((ConfigurationParameters >> 2) & 0x03);
            }
            set
            {
                if (value > 3)
                    throw new ArgumentOutOfRangeException("Range accepted: 0-3");
                // ~0x0c clears bits 2-3 before the shifted value goes in: 0x51 with speed 2 gives
                // 0x51 & 0xF3 = 0x51, then | 0x08 = 0x59.
                ConfigurationParameters = (byte)((ConfigurationParameters & ~0x0c) | value << 2);
            }
        }

        public byte OneWireInterframe
        {
            get
            {
                return (byte)((ConfigurationParameters >> 4) & 0x0f);
            }
            set
            {
                if (value > 15)
                    throw new ArgumentOutOfRangeException("Range accepted: 0-15");
                ConfigurationParameters = (byte)((ConfigurationParameters & ~0xf0) | value << 4);
            }
        }

        /// <summary>
        /// Sets only the SPI fields; the one-wire timings and interframe stay 0. Phase 1, polarity
        /// 0 and speed 2 pack to 1 | 0 | 8 = 0x09.
        /// </summary>
        public ChannelConfiguration(byte channelIndex, byte phase, byte polarity, byte speed)
        {
            if (phase > 1)
                throw new ArgumentOutOfRangeException("phase must be in range 0-1");

            if (polarity > 1)
                throw new ArgumentOutOfRangeException("polarity must be in range 0-1");

            if (speed > 3)
                throw new ArgumentOutOfRangeException("speed must be in range 0-3");

            OneWireLogic0Time = 0;
            OneWireLogic1Time = 0;
            OneWireTotalTime = 0;
            Channel = channelIndex;
            ConfigurationParameters = (byte)(phase | polarity << 1 | speed << 2);
        }

        /// <summary>
        /// Packs only the speed, so phase and polarity are 0; speed 3 gives 0x0C.
        /// </summary>
        public ChannelConfiguration(byte channelIndex, byte speed)
        {
            if (speed > 3)
                throw new ArgumentOutOfRangeException("speed must be in range 0-3");

            OneWireLogic0Time = 0;
            OneWireLogic1Time = 0;
            OneWireTotalTime = 0;
            Channel = channelIndex;
            ConfigurationParameters = (byte)(speed << 2);
        }

        /// <summary>
        /// One-wire form: the timing bytes are stored unchecked and interframe fills the high
        /// nibble, so 5 gives 0x50 with the SPI bits left at 0.
        /// </summary>
        public ChannelConfiguration(byte channelIndex, byte interFrame, byte logic0, byte logic1, byte totalPeriod)
        {
            if (interFrame > 15)
                throw new ArgumentOutOfRangeException("interFrame must be in range 0-15");

            OneWireLogic0Time = logic0;
            OneWireLogic1Time = logic1;
            OneWireTotalTime = totalPeriod;
            Channel = channelIndex;
            ConfigurationParameters = (byte)(interFrame << 4);
        }

        /// <summary>
        /// All settings are zero; used by the Get request, which sends only the channel.
        /// </summary>
        public ChannelConfiguration(byte channelIndex)
        {
            Channel = channelIndex;
            ConfigurationParameters = 0;
            OneWireLogic0Time = 0;
            OneWireLogic1Time = 0;
            OneWireTotalTime = 0;
        }
    }

    public class SetLedTypeRequest : LedControlRequest<LedModeInfo>
    {
        const int QLI2_SET_LED_TYPE = 0x0;
        public SetLedTypeRequest(byte channelIndex, LedControlMode mode)
            : base(QLI2_SET_LED_TYPE, new LedModeInfo(channelIndex, mode))
        {
        }
    }

    public class GetLedTypeRequest : LedControlRequest<LedModeInfo>
    {
        const int QLI2_GET_LED_TYPE = 0x2;
        public GetLedTypeRequest(byte channelIndex)
            : base(QLI2_GET_LED_TYPE, new LedModeInfo(channelIndex))
        {
        }
    }

    public class GetChannelConfigurationRequest : LedControlRequest<ChannelConfiguration>
    {
        const int QLI2_GET_CHANNEL_CFG = 0x4;
        public GetChannelConfigurationRequest(byte channelIndex)
            : base(QLI2_GET_CHANNEL_CFG, new ChannelConfiguration(channelIndex))
        {
        }
    }

    public class SetChannelConfigurationRequest : LedControlRequest<ChannelConfiguration>
    {
        const int QLI2_SET_CHANNEL_CFG = 0x6;

        /// <summary>
        /// Takes polarity before phase but passes phase first to the struct, so each still lands in
        /// its own bit.
        /// </summary>
        public SetChannelConfigurationRequest(byte channelIndex, byte spiPolarity, byte spiPhase, byte spiSpeed)
            : base(QLI2_SET_CHANNEL_CFG, new ChannelConfiguration(channelIndex, spiPhase, spiPolarity, spiSpeed))
        {
        }

        public SetChannelConfigurationRequest(byte channelIndex, byte speed)
            : base(QLI2_SET_CHANNEL_CFG, new ChannelConfiguration(channelIndex, speed))
        {
        }

        public SetChannelConfigurationRequest(byte channelIndex, byte owInterframe, byte owLevel0, byte owLevel1, byte owTotal)
            : base(QLI2_SET_CHANNEL_CFG, new ChannelConfiguration(channelIndex, owInterframe, owLevel0, owLevel1, owTotal))
        {
        }
    }
}
