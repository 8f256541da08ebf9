using UnityEngine;

/// <summary>
/// The colours a light animation uses for one light colour.
/// </summary>
[System.Serializable]
public class CabinetLightAnimationSettings_Colors
{
    public IPatternLight.LightColor lightColor;
    public Color[] colors = new Color[0];
}
