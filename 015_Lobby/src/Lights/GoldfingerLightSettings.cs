/// <summary>
/// One named light animation: the pattern it plays.
/// </summary>
[System.Serializable]
public class GoldfingerLightSettings
{
    public string name;
    public IPatternLight.LightPattern Pattern;
}
