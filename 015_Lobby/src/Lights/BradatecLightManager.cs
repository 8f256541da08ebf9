using System;
using System.Collections.Generic;
using Bradatec.LibQLed;
using com.telbeno.cabinet;
using com.telbeno.common.log;
using UnityEngine;

/// <summary>
/// The light manager of the Bradatec bezel board. It keeps the colour of each light (three bytes,
/// indexed by light ID) and, on a light frame after a change, writes them all to the board through
/// its LED adapter (017's LedController) and to the HAL's lights slot (the simulator's lights
/// panel under the simulator profile).
/// </summary>
public class BradatecLightManager : AbstractLightManager
{
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(BradatecLightManager));

    public override BezelLightsSettings Settings { get; protected set; } = new BezelLightsSettings();

    private LedController ledController;
    private bool lightsChanged;

    public override void Initialize()
    {
        ledLightsBytesArray = new byte[0][];
        try
        {
            ledController = LedController.Open(null);
        }
        catch (Exception e)
        {
            // Without the adapter the lights still reach the HAL.
            logger.PLAYER_WARNING(LogCategory.LIGHTS, "No LED adapter: " + e.Message);
        }
    }

    public override void UpdateLightsData(LightColorData colorData, int lightID, EStripeType stripe)
    {
        if (lightID >= ledLightsBytesArray.Length)
        {
            Array.Resize(ref ledLightsBytesArray, lightID + 1);
        }

        ledLightsBytesArray[lightID] = new[] { ToByte(colorData.color.r), ToByte(colorData.color.g), ToByte(colorData.color.b) };
        lightsChanged = true;
    }

    public override void ProcessLightsData()
    {
        if (!lightsChanged)
        {
            return;
        }

        lightsChanged = false;
        // Lights no colour was given for stay off.
        var frame = new byte[ledLightsBytesArray.Length * 3];
        var leds = new List<LedInfo>();
        for (int light = 0; light < ledLightsBytesArray.Length; light++)
        {
            var rgb = ledLightsBytesArray[light] ?? new byte[3];
            Array.Copy(rgb, 0, frame, light * 3, 3);
            leds.Add(new LedInfo(System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2])));
        }

        if (ledController != null)
        {
            ledController.Write(leds);
            ledController.Flush();
        }

        Cabinet.HAL.lights.writeFrame(ref frame);
    }

    private static byte ToByte(float channel)
    {
        return (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255);
    }

    private void OnDestroy()
    {
        ledController?.Close();
    }
}
