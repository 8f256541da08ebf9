using com.telbeno.common.hal;
using System;
namespace com.telbeno.common.light{
    /// <summary>
    /// writeFrame takes the array by ref, so an implementation may replace the caller's reference;
    /// onPlayCompleted defaults to null.
    /// </summary>
    public interface ILight : HALInterface{
        // Start playing background loop image with a dictionary name to find the image
        void playBackgroundLoop(string name);

        // Stop playing background loop image.
        void stopBackgroundLoop();

        // Start playing a image with a dictionary name to find the image. It plays only once.
        void playOneShot(string name, Action onPlayCompleted = null);

        // Start writing a PWM frame for LED
        void writeFrame(ref byte[] rgbvalues);

        // Enable or disable Light HAL
        void setEnabled(bool enabled);

        // The light board's schema: which stripes and lights the bezel has.
        int getSchema();
    }
}
