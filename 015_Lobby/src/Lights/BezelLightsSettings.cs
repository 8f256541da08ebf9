/// <summary>
/// The settings a bezel board's manager keeps (issue 13 fills them).
/// </summary>
[System.Serializable]
public class BezelLightsSettings
{
}
