/*
 * Scene-surviving singleton front end for cabinet lights. Initialize asks the hardware layer which
 * controller type is fitted, picks the matching serialized driver, sets up the light manager for
 * the same type and registers the system light settings; game lights are loaded later by game
 * name. Play looks an id up in game lights before system lights and forwards it to the driver,
 * while FixedUpdate ticks the driver and the manager on every third physics step. The remaining
 * helpers map pattern, brightness, speed and color settings to normalized values and assets for
 * the drivers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core._Scripts.Utility;
using com.telbeno.cabinet;
using com.telbeno.common.log;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;

public class CabinetLightController : Singleton<CabinetLightController>
{
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetLightController));

    protected override bool dontDestroyOnLoad => true;

    /// <summary>
    /// Light work runs on one of every FRAME_SKIPPING fixed steps, and the delta passed on is
    /// scaled by the same factor so animation still advances with real time.
    /// </summary>
    private const int FRAME_SKIPPING = 3;

    /// <summary>
    /// Counts fixed steps since the last processed one. It is reset to 0 on each processed step and
    /// then incremented.
    /// </summary>
    private int frameCounter;
    /// <summary>
    /// Bezel schema read from the terminal during Initialize and passed to the driver together with
    /// the system lights.
    /// </summary>
    private int schema;

    [SerializeField] private PlayableAsset[] patternsPlayableAssets;
    /// <summary>
    /// Indexed directly by the integer value of LightColor in GetAnimationColorSettings, so the
    /// entries must follow the enum order.
    /// </summary>
    [SerializeField] private CabinetLightAnimationSettings_Colors[] colorAnimationSettings;
    /// <summary>
    /// Each collection carries a game Id. InitializeGameLights loads every collection whose Id
    /// matches the requested name.
    /// </summary>
    [SerializeField] protected GoldfingerLightCollection[] gamesLightsCollections;
    [SerializeField] protected GoldfingerLightCollection systemLightsCollection;

    [SerializeField] private BradatecLightAdapter bradatecAdapter;
    [SerializeField] private GoldfingerLightController goldfingerController;
    [SerializeField] private ReplayerLightController replayerController;

    /// <summary>
    /// Driver chosen in Initialize. It is null until then, which is why the public methods check it
    /// before use.
    /// </summary>
    private AbstractLightController lightController;

    #region Goldfinger brightness, speed and color

    /// <summary>
    /// ConvertToScale maps brightness level 0 to the max normalized value and this level to the
    /// min: with 0.2 to 0.8 over 2 levels, level 1 gives 0.5.
    /// </summary>
    private readonly int goldfingerMaxBrightness = 2;
    private readonly float minNormalizedBrightness = 0.2f;
    private readonly float maxNormalizedBrightness = 0.8f;
    /// <summary>
    /// Speed 0 maps to 1.0 and speed 4 to 0.3, with each step lowering it by 0.175.
    /// </summary>
    private readonly int goldfingerMaxSpeed = 4;
    private readonly float minNormalizedSpeed = 0.3f;
    private readonly float maxNormalizedSpeed = 1.0f;

    #endregion

    #region Replayer brightness, speed and color

    /// <summary>
    /// Replayer ranges use the same normalized bounds over more steps: speed 3 maps to 0.3 and
    /// brightness level 9 maps to 0.2.
    /// </summary>
    private readonly int replayerMaxSpeed = 3;
    private readonly int replayerMaxBrightness = 9;

    #endregion

    public void Initialize()
    {
        // Only the first call takes effect. Later calls return here, so the driver and the manager
        // are not set up twice.
        if (lightController != null)
        {
            return;
        }

        // An explicit cast, so a HAL of another type throws InvalidCastException.
        var bezelType = ((com.telbeno.hardware.SimpleCabinetHAL)Cabinet.HAL).patternlights.getLightController();

        // The switch has no default arm, so a controller type other than these three throws
        // SwitchExpressionException.
        lightController = bezelType switch
        {
            IPatternLight.LightControllerType.Bradatec => bradatecAdapter,
            IPatternLight.LightControllerType.Goldfinger => goldfingerController,
            IPatternLight.LightControllerType.Replayer => replayerController
        };

        lightController.Initialize();
        // The manager is set up with the same controller type as the driver, so both sides of the
        // light path match one board.
        CabinetLightManager.Instance.Initialize(bezelType);

        // The schema must be read before InitializeSystemLights, which passes it to the driver.
        schema = GameTerminal.Instance.BezelLightsSchema;

        InitializeSystemLights();

        logger.PLAYER_DEBUG(LogCategory.LIGHTS, "Lights initialized: " + (lightController.GetType()));
    }

    private void InitializeSystemLights()
    {
        if (systemLightsCollection == null)
        {
            return;
        }

        // Settings are keyed by name. Dictionary.Add throws ArgumentException if two settings
        // share a name.
        foreach (var lightSetting in systemLightsCollection.LightSettings)
        {
            systemLights.Add(lightSetting.name, lightSetting);
        }

        lightController.InitializeSystemLights(schema, systemLights);
    }

    public void InitializeGameLights(string gameName)
    {
        // Skips the reload when the requested game is already the current one or when no
        // collections are assigned.
        if (systemLightsCollection == null || gamesLightsCollections == null || currentGameId.Equals(gameName))
        {
            return;
        }

        // Clears the previous game's lights and id first, so the dictionary holds only the new
        // game's settings.
        DestroyGameLights();

        // Several collections with the same Id are merged into one dictionary. A name repeated
        // across them makes Add throw.
        foreach (var gameCollection in gamesLightsCollections)
        {
            if (gameCollection.Id.Equals(gameName))
            {
                foreach (var lightSetting in gameCollection.LightSettings)
                {
                    gameLights.Add(lightSetting.name, lightSetting);
                }
            }
        }

        lightController.InitializeGameLights(gameLights);

        currentGameId = gameName;
    }

    public void Play(string id)
    {
        // Game lights take priority over system lights with the same id. An unknown id is logged
        // and ignored.
        var lightSetting = GetLightSettingById(id);

        if (lightSetting == null)
        {
            return;
        }

        // Starting a different id stops everything first, so only one setting plays at a time.
        // Replaying an id that is already playing skips the stop and goes straight to the driver.
        if (!IsPlaying(id) && lightController != null)
        {
            lightController.StopAll();
        }

        // Cancels any pending delayed step, so an earlier PlaySequence cannot override this Play
        // when its delay ends.
        if (playSequenceRoutine != null)
        {
            StopCoroutine(playSequenceRoutine);
        }

        lightController?.Play(id, lightSetting);
        logger.PLAYER_DEBUG(LogCategory.LIGHTS, "Playing: " + id);
    }

    private GoldfingerLightSettings GetLightSettingById(string id)
    {
        if (gameLights.TryGetValue(id, out var setting))
        {
            return setting;
        }

        if (systemLights.TryGetValue(id, out var globalSetting))
        {
            return globalSetting;
        }

        logger.PLAYER_WARNING(LogCategory.LIGHTS, "Could not find id: ", id);
        return null;
    }

    /// <summary>
    /// Pending delayed step started by PlaySequence. Every Play call stops it before playing.
    /// </summary>
    private IEnumerator playSequenceRoutine;

    /// <summary>
    /// Plays firstId now and secondId after duration seconds, so a duration of 2 switches after
    /// about two seconds. The switch does not happen if another Play cancels the step first.
    /// </summary>
    public void PlaySequence(string firstId, string secondId, float duration)
    {
        Play(firstId);

        // Assigned after Play(firstId), so that Play cancels only the previous sequence and not
        // this one.
        playSequenceRoutine = PlaySequenceRoutine(secondId, duration);
        StartCoroutine(playSequenceRoutine);
    }

    /// <summary>
    /// Like the overload above, but runs a callback instead of a second light. The callback is
    /// skipped if a Play call cancels the routine first.
    /// </summary>
    public void PlaySequence(string id, System.Action sequenceCallback, float duration)
    {
        Play(id);

        playSequenceRoutine = PlaySequenceRoutine(sequenceCallback, duration);
        StartCoroutine(playSequenceRoutine);
    }

    private IEnumerator PlaySequenceRoutine(string secondId, float duration)
    {
        yield return YieldInstructionUtility.RequestWaitForSeconds(duration);
        Play(secondId);
    }

    private IEnumerator PlaySequenceRoutine(System.Action callback, float duration)
    {
        yield return YieldInstructionUtility.RequestWaitForSeconds(duration);
        callback?.Invoke();
    }

    private void FixedUpdate()
    {
        // Skips all light work until a CabinetLightManager instance exists.
        if (!CabinetLightManager.hasInstance)
        {
            return;
        }

        // The counter runs 0, then 1 to 3: processing happens at 0 and then every time it reaches
        // 3, so on every third step. With a fixed step of 0.02 s, the driver receives 0.06 s.
        if (frameCounter % FRAME_SKIPPING == 0)
        {
            float deltaTime = Time.fixedDeltaTime * FRAME_SKIPPING;
            lightController?.ProcessFrameUpdate(deltaTime);

            CabinetLightManager.Instance.ProcessLightsData();

            frameCounter = 0;
        }

        frameCounter++;
    }

    /// <summary>
    /// Id of the loaded game. DestroyGameLights empties it, so a later InitializeGameLights call
    /// reloads even the same game.
    /// </summary>
    private string currentGameId = "";

    /// <summary>
    /// Settings by name for the current game and for the system set. GetLightSettingById searches
    /// the game set first.
    /// </summary>
    private readonly Dictionary<string, GoldfingerLightSettings> gameLights = new();
    private readonly Dictionary<string, GoldfingerLightSettings> systemLights = new();

    public bool IsPlaying(string id)
    {
        return lightController != null && lightController.IsPlaying(id);
    }

    /// <summary>
    /// Does nothing before Initialize, because the driver is still null.
    /// </summary>
    public void Stop(string id, float fadeOut = 0, bool callOnEnded = false)
    {
        lightController?.Stop(id, fadeOut, callOnEnded);
    }

    public void DestroyGameLights()
    {
        // Only game lights are dropped. System lights stay registered.
        gameLights.Clear();
        currentGameId = "";

        if (lightController != null)
        {
            lightController.DestroyGameLights();
        }
    }

    public (float brightnessNormalized, IPatternLight.LightBrightness brightness) GetGoldfingerBrightness(
        IPatternLight.LightPattern lightPattern, IPatternLight.LightBrightness lightBrightness)
    {
        // Tilt forces full normalized brightness at High, and Power and Service give full
        // normalized brightness at Off. Other patterns map the level inversely, so level 1 gives
        // 0.8 - 1 × 0.3 = 0.5.
        return lightPattern switch
        {
            IPatternLight.LightPattern.Tilt =>
                (maxNormalizedBrightness, IPatternLight.LightBrightness.High),
            IPatternLight.LightPattern.Power or IPatternLight.LightPattern.Service =>
                (maxNormalizedBrightness, IPatternLight.LightBrightness.Off),
            _ => (ConvertToScale((int)lightBrightness, minNormalizedBrightness, maxNormalizedBrightness,
                goldfingerMaxBrightness), lightBrightness)
        };
    }

    public float GetNormalizedGoldfingerSpeed(IPatternLight.LightPattern lightPattern, int speed)
    {
        // Tilt and Power run at full speed 1.0. Otherwise speed 2 gives 1.0 - 2 × 0.175 = 0.65.
        return lightPattern switch
        {
            IPatternLight.LightPattern.Tilt or IPatternLight.LightPattern.Power => maxNormalizedSpeed,
            _ => ConvertToScale(speed, minNormalizedSpeed, maxNormalizedSpeed, goldfingerMaxSpeed)
        };
    }

    /// <summary>
    /// Linear inverse mapping: val 0 returns scaledMax and val equal to maxVal returns scaledMin.
    /// Values outside 0..maxVal are not clamped.
    /// </summary>
    private float ConvertToScale(int val, float scaledMin, float scaledMax, int maxVal)
    {
        var scale = (scaledMax - scaledMin) / maxVal;
        return scaledMax - val * scale;
    }

    public (float brightnessNormalized, IPatternLight.LightBrightness brightness) GetReplayerBrightness(
        IPatternLight.LightPattern lightPattern, IPatternLight.LightBrightness lightBrightness)
    {
        // Same mapping as the Goldfinger brightness, but over levels 0 to 9, so each level lowers
        // it by about 0.067.
        return lightPattern switch
        {
            IPatternLight.LightPattern.Tilt =>
                (maxNormalizedBrightness, IPatternLight.LightBrightness.High),
            IPatternLight.LightPattern.Power or IPatternLight.LightPattern.Service =>
                (maxNormalizedBrightness, IPatternLight.LightBrightness.Off),
            _ => (ConvertToScale((int)lightBrightness, minNormalizedBrightness, maxNormalizedBrightness,
                replayerMaxBrightness), lightBrightness)
        };
    }

    public float GetNormalizedReplayerSpeed(IPatternLight.LightPattern lightPattern, int speed)
    {
        // Over speeds 0 to 3, each step lowers the value by about 0.233, so speed 1 gives about
        // 0.767.
        return lightPattern switch
        {
            IPatternLight.LightPattern.Tilt or IPatternLight.LightPattern.Power => maxNormalizedSpeed,
            _ => ConvertToScale(speed, minNormalizedSpeed, maxNormalizedSpeed, replayerMaxSpeed)
        };
    }

    public Color? GetReplayerColor(IPatternLight.LightPattern lightPattern, IPatternLight.LightColor lightColor)
    {
        // Patterns after Power up to Service, and WinMouth through FillTransition, get null. These
        // ranges depend on the numeric order of the enum values. Orange and Yellow share one
        // orange tone here.
        return lightPattern switch
        {
            > IPatternLight.LightPattern.Power and <= IPatternLight.LightPattern.Service
                or >= IPatternLight.LightPattern.WinMouth and <= IPatternLight.LightPattern.FillTransition => null,
            _ => lightColor switch
            {
                IPatternLight.LightColor.Orange or IPatternLight.LightColor.Yellow => new Color(1, 0.6f, 0),
                IPatternLight.LightColor.Green => Color.green,
                IPatternLight.LightColor.Cyan => Color.cyan,
                IPatternLight.LightColor.Blue => Color.blue,
                IPatternLight.LightColor.Magenta => Color.magenta,
                _ => Color.red
            }
        };
    }

    public Color? GetGoldfingerColor(IPatternLight.LightPattern lightPattern, IPatternLight.LightColor lightColor)
    {
        // Same null ranges as the Replayer version, but Yellow maps to Unity's yellow here. Any
        // unlisted color falls back to red.
        return lightPattern switch
        {
            > IPatternLight.LightPattern.Power and <= IPatternLight.LightPattern.Service
                or >= IPatternLight.LightPattern.WinMouth and <= IPatternLight.LightPattern.FillTransition => null,
            _ => lightColor switch
            {
                IPatternLight.LightColor.Orange => new Color(1, 0.6f, 0),
                IPatternLight.LightColor.Yellow => Color.yellow,
                IPatternLight.LightColor.Green => Color.green,
                IPatternLight.LightColor.Cyan => Color.cyan,
                IPatternLight.LightColor.Blue => Color.blue,
                IPatternLight.LightColor.Magenta => Color.magenta,
                _ => Color.red
            }
        };
    }

    public CabinetLightAnimationSettings_Colors GetAnimationColorSettings(IPatternLight.LightColor lightColor)
    {
        // Throws IndexOutOfRangeException if the color's value is outside the array.
        return colorAnimationSettings[(int)lightColor];
    }

    public PlayableAsset GetPlayableAsset(GoldfingerLightSettings lightSetting)
    {
        // Matches an asset whose name equals the pattern enum's name. Returns null when none
        // matches.
        return patternsPlayableAssets.FirstOrDefault(asset => asset.name.Equals(lightSetting.Pattern.ToString()));
    }

    //LEGACY CODE

    [System.Obsolete("Use the other Play method signature instead. This is a legacy code supporting the Bradatec board. Should not be used anymore.")]
    public void Play(string id, DirectorWrapMode mode = DirectorWrapMode.Loop, double time = 0,
        float fadeIn = 0, float speedMultiplier = 1, System.Action endAction = null)
    {
        // Every legacy parameter is ignored, and only the id is played.
        Play(id);
    }

    [System.Obsolete("This is a legacy code supporting the Bradatec board. Should not be used anymore.")]
    public void StopAll(float fadeOut = 0, bool includePausedTimelines = false, bool callOnEnded = false)
    {
        // Goes to the driver's legacy overload. Drivers that do not override it do nothing.
        lightController?.StopAll(fadeOut, includePausedTimelines, callOnEnded);
    }
}
