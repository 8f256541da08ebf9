/*
 * Scene-level singleton that owns the board-specific light manager. Initialize, called with the
 * fitted controller type, selects one of three serialized managers and starts it. After that,
 * light data updates, per-tick processing and settings saves are forwarded to it, and they do
 * nothing while no manager is selected. The static instance follows enable state and is cleared
 * when the component is disabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CabinetLightManager : MonoBehaviour
{
    private static CabinetLightManager instance;

    public enum LightBoard
    {
        Bradatec,
        Goldfinger,
        Replayer
    }

    [SerializeField] private BradatecLightManager bradatecManager;
    [SerializeField] private GoldfingerLightManager goldfingerManager;
    [SerializeField] private ReplayerLightManager replayerManager;

    private AbstractLightManager lightsManager;

    #region Editor Only - Test

    [Header("Editor only test")] [SerializeField]
    private LightBoard editorLightBoard;

    [SerializeField] private bool editorTest;

    #endregion

    public static bool hasInstance => instance != null;

    public static CabinetLightManager Instance
    {
        // When no instance is stored, searches the scene and caches the result. The result stays
        // null if none exists.
        get => instance ? instance : instance = FindObjectOfType<CabinetLightManager>();
    }

    /// <summary>
    /// Throws before Initialize, because no manager has been selected yet.
    /// </summary>
    public BezelLightsSettings settings => lightsManager.Settings;
    /// <summary>
    /// Copied to the manager only inside Initialize. Setting it afterwards does not reach the
    /// manager.
    /// </summary>
    public bool updateVisualLights { get; set; } = false;

    private void Awake()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<CabinetLightManager>();
        }
    }
    
    public void Initialize(IPatternLight.LightControllerType controllerType)
    {
        // Only the first call picks a manager. The switch has no default arm, so a type outside
        // the three listed throws.
        if (lightsManager != null)
        {
            return;
        }

        lightsManager = controllerType switch
        {
            IPatternLight.LightControllerType.Bradatec => bradatecManager,
            IPatternLight.LightControllerType.Goldfinger => goldfingerManager,
            IPatternLight.LightControllerType.Replayer => replayerManager
        };

        lightsManager.UpdateVisualLights = updateVisualLights;
        lightsManager.Initialize();
    }

    private void OnEnable()
    {
        // The most recently enabled component becomes the instance. Disabling any one of them
        // clears it.
        instance = this;
    }

    private void OnDisable()
    {
        instance = null;
    }

    public void SaveSettings()
    {
        lightsManager?.SaveSettings();
    }

    public void UpdateLightData(LightColorData colorData, int lightID, EStripeType stripe)
    {
        lightsManager?.UpdateLightsData(colorData, lightID, stripe);
    }

    public void ProcessLightsData()
    {
        lightsManager?.ProcessLightsData();
    }
}
