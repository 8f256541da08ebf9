/// <summary>
/// The settings a bezel board's manager keeps; nothing reads them, so none is kept here.
/// </summary>
[System.Serializable]
public class BezelLightsSettings
{
}
