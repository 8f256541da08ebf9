/*
 * Port input that reports zero input and output ports, reads every byte and bit as zero, and
 * ignores writes, configuration, reset and dispose. Read and write methods ignore the port number,
 * so any index succeeds without throwing, and readIntrusionPorts likewise returns 0x00. Because
 * configClass is object, HAL converts this device's JSON parameters to a plain object, which
 * initialize then discards.
 */
using System;
using com.telbeno.common.hal;

namespace com.telbeno.common.io
{
    public class DummyErrorPort : IPortInput, HALInterface
    {
        public Type configClass => typeof(object);
        
        public void initialize(IOEventManager eventManager, object cfg)
        {
        }

        public byte readByte(int port)
        {
            return 0x00;
        }

        public bool readBit(int port, int bit)
        {
            return false;
        }

        public void writeByte(int port, byte b)
        {
        }

        public int getNumberInputPorts()
        {
            return 0;
        }

        public int getNumberWritePorts()
        {
            return 0;
        }

        public void reset()
        {
            
        }

        public void dispose()
        {
            
        }

        public byte readIntrusionPorts()
        {
            return 0x00;
        }
    }
}
