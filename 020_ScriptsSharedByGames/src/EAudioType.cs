/// <summary>
/// The kind of a sound played through SoundManager, kept with its source.
/// </summary>
public enum EAudioType
{
    Unspecified,
    SFX,
    FX,
    FX2D,
    Music,
    BASEGAME_MUSIC,
    BONUS,
    TIMELINE,
    AUDIO_TYPE_LOOPED,
}
