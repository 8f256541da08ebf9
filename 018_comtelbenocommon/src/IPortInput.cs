/*
 * Hardware-layer contract for numbered byte ports: counts, byte or bit reads, byte writes.
 */
using com.telbeno.common.hal;

public interface IPortInput : HALInterface
{
    int getNumberInputPorts();
    int getNumberWritePorts();

    byte readByte(int port);

    bool readBit(int port, int bit);

    void writeByte(int port, byte b);

    byte readIntrusionPorts();
}
