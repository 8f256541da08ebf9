/*
 * Pooled component, paired with a PlayableDirector, that forwards per-light colors to the active
 * light manager. Before forwarding, it tints each color by an optional override and scales it by
 * LightIntensity. LightIds resolves the light ids of this instance's stripe from the schema
 * definition, and SetAnimationColorOverride pushes color settings into the light clips of a
 * feature timeline's background tracks.
 */
using System;
using System.Linq;
using QuavoVia.Pool;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[RequireComponent(typeof(PlayableDirector))]
public class CabinetLightDataSender : PoolObjectBehaviour
{
    [Range(0.0f, 1.0f)] public float LightIntensity = 1f;

    public PlayableDirector Director { get; private set; }
    public Color? ColorOverride;
    public BezelLightsSchemaDefinition schemaDefinition;
    [HideInInspector] public EStripeType lightStripe;

    /// <summary>
    /// Returns null for a stripe type not listed. schemaDefinition must be assigned before this is
    /// read.
    /// </summary>
    public int[] LightIds
    {
        get
        {
            switch (lightStripe)
            {
                case EStripeType.Top: return schemaDefinition.top.lightsID;
                case EStripeType.Bottom: return schemaDefinition.bottom.lightsID;
                case EStripeType.Left: return schemaDefinition.left.lightsID;
                case EStripeType.Right: return schemaDefinition.right.lightsID;
                case EStripeType.Belly: return schemaDefinition.belly.lightsID;
            }

            return null;
        }
    }

    private void Awake()
    {
        Director = GetComponent<PlayableDirector>();
    }

    public void SendLightData(LightColorData colorData, int lightID, EStripeType groupId)
    {
        if (ColorOverride.HasValue)
        {
            // Component-wise multiply: white times an override of (1, 0.6, 0, 1) gives (1, 0.6, 0,
            // 1). An intensity of 0.5 then halves every channel, alpha included.
            colorData.color *= ColorOverride.Value;
        }

        colorData.color *= LightIntensity;

        CabinetLightManager.Instance?.UpdateLightData(colorData, lightID, groupId);
    }

    public void SetAnimationColorOverride(IPatternLight.LightPattern lightPattern,
        CabinetLightAnimationSettings_Colors colorSetting)
    {
        // Only timeline assets are edited. Any other playable asset leaves the colors unchanged.
        if (Director.playableAsset is not TimelineAsset timeline)
        {
            return;
        }

        var rootTracks = timeline.GetRootTracks();

        // Only the Feature pattern is handled. Other patterns return without changes.
        if (lightPattern == IPatternLight.LightPattern.Feature)
        {
            // Uses the first root track whose name contains Background and writes the override
            // into the template of every light clip in its child tracks.
            var backgroundTrack = rootTracks.FirstOrDefault(asset => asset.name.Contains("Background"));

            if (backgroundTrack == null)
            {
                return;
            }

            foreach (var childTrack in backgroundTrack.GetChildTracks())
            {
                foreach (var clip in childTrack.GetClips())
                {
                    if (clip.asset is CabinetLightClip lightClip)
                    {
                        lightClip.template.SetColorsOverride(colorSetting);
                    }
                }
            }
        }
    }
}
