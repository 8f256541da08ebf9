/// <summary>
/// Holds a port number set on construction, plus current and previous byte states.
/// </summary>
public class PortInfo
{
    public int portNumber;
    public byte currentState;
    public byte previousState;

    public PortInfo(int p)
    {
        portNumber = p;
    }
}
