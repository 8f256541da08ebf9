/*
 * Base for board-specific managers that hold bezel light settings and per-light LED byte buffers,
 * take per-light color updates and process the collected data each tick.
 */
using UnityEngine;

public abstract class AbstractLightManager : MonoBehaviour
{
    public abstract BezelLightsSettings Settings { get; protected set; }
    [field: SerializeField] public bool UpdateVisualLights { get; set; }
    
    protected byte[][] ledLightsBytesArray;
    
    public abstract void Initialize();

    public abstract void ProcessLightsData();

    public virtual void SaveSettings()
    {
    }

    public virtual void UpdateLightsData(LightColorData colorData, int lightID, EStripeType stripe)
    {
    }
}
