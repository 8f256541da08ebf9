/// <summary>
/// Port number plus current and previous state bytes; constructor sets only the number.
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
