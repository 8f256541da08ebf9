using UnityEngine.Playables;

/// <summary>
/// A clip of a light timeline; its template takes the colours that override the animation's own.
/// </summary>
public class CabinetLightClip : PlayableAsset
{
    public class Template
    {
        public CabinetLightAnimationSettings_Colors colorsOverride;

        public void SetColorsOverride(CabinetLightAnimationSettings_Colors colors)
        {
            colorsOverride = colors;
        }
    }

    public Template template = new Template();
}
