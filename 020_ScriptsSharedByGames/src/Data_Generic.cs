/// <summary>
/// The data a Sender_Generic hands to its Receiver_Generic components.
/// </summary>
public class Data_Generic
{
}
