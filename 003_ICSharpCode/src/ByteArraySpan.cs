/// <summary>
/// Pairs a pooled byte array with how many leading bytes hold data.
/// </summary>
public struct ByteArraySpan
{
    public byte[] array;
    public int actualLength;
}
