using System;
using Bradatec.LibQLed.Plugins;

namespace Bradatec.LibQLed
{
    /// <summary>
    /// A flags enum. OnBoard is 0x01 | 0x80 | 0x04 = 0x85 and does not include Host.
    /// </summary>
    [Flags]
    public enum PlaybackMode
    {
        OnBoardAuto = 0x01,
        OnBoardFlash = 0x80,
        Host = 0x02,
        OnBoardFlashFrame = 0x04, /**< use saved patterns in LED adapter */
        OnBoard = (OnBoardAuto | OnBoardFlash | OnBoardFlashFrame), /**< basically you can use any on board playbackback engine we support by default, support alway for frame playback engine  */
    }

    /*
    * Plenty of extensions defined for patterns which
    * are able to loop on channels or restore the pattern execution state.
    *
    * Not all the extensions are implemented for every LED device.
    */
    [Flags]
    public enum PatternExecutionPolicy
    {
        /// <summary>
        /// NonBlocking and Single are both 0, so HasFlag on either is always true. Blocking and
        /// Loop can combine to 3.
        /// </summary>
        NonBlocking = 0,
        Single = 0,
        Blocking = (1 << 0),
        Loop = (1 << 1),
    }
}
