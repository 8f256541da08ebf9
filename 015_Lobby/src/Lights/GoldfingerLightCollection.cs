/// <summary>
/// The light animations of one game (Id is the game's name) or of the system.
/// </summary>
[System.Serializable]
public class GoldfingerLightCollection
{
    public string Id;
    public GoldfingerLightSettings[] LightSettings = new GoldfingerLightSettings[0];
}
