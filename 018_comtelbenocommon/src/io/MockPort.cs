/*
 * Simulated port device configured entirely from JSON. MockPortConfig lists the ports, each with
 * an index, byte states and an input flag. initialize splits them into input and output lists.
 * Reads return the stored currentState of the input port with the matching index. Writes update
 * the matching output port and append a line to port-output.txt in the working directory. Input
 * values never change after configuration, because no method here writes to input ports. Lookups
 * use First, so an unknown index, or reading an output index, throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.telbeno.common.hal;
using com.telbeno.common.io;
using System.Linq;

namespace com.telbeno.common.io
{
    public class MockPort : IPortInput, HALInterface
    {
        /// <summary>
        /// Deserialized by HAL from the entry's parameters, because configClass returns this type.
        /// </summary>
        public class MockPortConfig
        {
            public class MockPortInfo
            {
                public int index;
                public byte currentState;
                public byte lastState;
                public bool input;
            }
            public MockPortInfo[] ports;
        }
        
        private IOEventManager eventManager;

        private MockPortConfig config;
        
        public Type configClass => typeof(MockPortConfig);

        private List<MockPortConfig.MockPortInfo> inputPorts = new List<MockPortConfig.MockPortInfo>();
        private List<MockPortConfig.MockPortInfo> outputPorts = new List<MockPortConfig.MockPortInfo>();
        public void initialize(IOEventManager eventManager, object cfg)
        {
            this.eventManager = eventManager;
            config = (MockPortConfig)cfg;
            // A config with no ports array throws here.
            foreach (var port in config.ports)
            {
                if (port.input)
                {
                    inputPorts.Add(port);
                    // The port is added first so readByte can find it. Its configured currentState
                    // is then copied into lastState. With duplicate input indices, First returns
                    // the earlier entry, so a later duplicate takes the earlier entry's state.
                    port.currentState = port.lastState = readByte(port.index);
                }
                else
                {
                    outputPorts.Add(port);
                }
            }
        }

        public byte readByte(int port)
        {
            return inputPorts.First(p => p.index == port).currentState;
        }

        public bool readBit(int port, int bit)
        {
            // Example: a port state of 0x05 with bit 0 gives true, and with bit 1 gives false.
            return HalUtils.isBitOn(readByte(port), bit);
        }

        public void writeByte(int port, byte b)
        {
            var p = outputPorts.First(cp => cp.index == port);
            // After a write, lastState equals currentState, so no previous value is kept.
            p.currentState = p.lastState = b;
            // Opened in append mode and closed after each write, so the file accumulates one line
            // per write across runs.
            using (StreamWriter w = new StreamWriter("port-output.txt", true))
            {
                w.WriteLine($"received by the port {port} {b}");
            }
        }

        public int getNumberInputPorts()
        {
            return inputPorts.Count;
        }

        public int getNumberWritePorts()
        {
            return outputPorts.Count;
        }

        public void reset()
        {
            
        }

        public void dispose()
        {
            
        }

        /// <summary>
        /// Fixed regardless of configured ports; with isBitOn, bits 1 and 4 through 7 test as set.
        /// </summary>
        public byte readIntrusionPorts()
        {
            // 242
            return 0xF2;
        }
    }
}
