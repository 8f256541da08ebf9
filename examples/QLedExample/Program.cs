/*
 * Prints the library and adapter details, then writes and flushes a frame and switches to on-board
 * automatic playback. LastError is printed after each stage, and the program returns 0.
 */
using System;
using System.Drawing;
using System.Linq;
using Bradatec.LibQLed;

// Opens the LED adapter, shows a frame of red LEDs and plays its first automatic pattern.
class Program
{
    static int Main()
    {
        Console.WriteLine("Library: " + LedController.APILibraryName + " " + LedController.APILibraryVersion);
        using (LedController controller = LedController.Open(null))
        {
            Console.WriteLine("Adapter: " + controller.DeviceName + ", " + controller.MaxChannels + " channels, " + controller.TotalLeds + " LEDs per channel, firmware " + controller.MicrocontrollerFWVersion);
            controller.Write(Enumerable.Repeat(new LedInfo(Color.Red), 16));
            // Flush comes after Write and before LastError is read, so the printed error follows
            // both calls.
            controller.Flush();
            Console.WriteLine("Frame of 16 red LEDs written: " + controller.LastError);

            // The mode is set before a pattern from AutoPatterns is played.
            controller.Mode = PlaybackMode.OnBoardAuto;
            Pattern pattern = controller.AutoPatterns[0];
            controller.Play(pattern);
            Console.WriteLine("Auto pattern 0 playing: " + controller.LastError);
            // Stop follows Play at once, so the pattern is started and stopped before the
            // controller is disposed.
            controller.Stop(pattern);
        }
        return 0;
    }
}
