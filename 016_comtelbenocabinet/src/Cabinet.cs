namespace com.telbeno.cabinet
{
    /// <summary>
    /// The name most of the code uses for CabinetRoot: its static fields are CabinetRoot's.
    /// </summary>
    public class Cabinet : CabinetRoot
    {
    }
}
