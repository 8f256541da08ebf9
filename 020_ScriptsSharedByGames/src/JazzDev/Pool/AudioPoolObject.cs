namespace JazzDev.Pool
{
    /// <summary>
    /// The pool's audio source under the name some game code uses. SoundManager hands out this
    /// one, so it fits fields of either name.
    /// </summary>
    public class AudioPoolObject : QuavoVia.Pool.AudioPoolObject
    {
    }
}
