/*
 * Checks the LED controller from open to close: frames in host mode, on-board auto patterns,
 * adapter requests, and how failing calls turn into exceptions. Each test holds the controller in
 * a using block, which the next test needs, since a second Open while one is held throws
 * IOException.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Bradatec.LibQLed;
using Bradatec.LibQLed.Plugins.QLI2;
using Xunit;

public class QLedTests
{
    [Fact]
    public void OpenAndWriteFrames()
    {
        using (LedController controller = LedController.Open(null))
        {
            Assert.Equal("QLI2", controller.DeviceName);
            Assert.Equal(PlaybackMode.Host, controller.Mode);
            // Ten LEDs, fewer than TotalLeds, are accepted, as is exactly TotalLeds; one more is
            // refused in the last test.
            controller.Write(Enumerable.Repeat(new LedInfo(Color.Red), 10));
            controller.Write(Enumerable.Repeat(new LedInfo(Color.Blue), controller.TotalLeds));
            controller.Flush();
            Assert.Equal(LibQLedResultCode.Q_SUCCESS, controller.LastError);
        }
    }

    [Fact]
    public void PlayAndStopAnAutoPattern()
    {
        using (LedController controller = LedController.Open(null))
        {
            controller.Mode = PlaybackMode.OnBoardAuto;
            Pattern pattern = controller.AutoPatterns[0];
            controller.Play(pattern);
            controller.Stop(pattern);
            Assert.Equal(LibQLedResultCode.Q_SUCCESS, controller.LastError);
            // Count is nullable, hence .Value; index Count is one past the last pattern.
            Assert.Throws<ArgumentOutOfRangeException>(() => controller.AutoPatterns[controller.AutoPatterns.Count.Value]);
        }
    }

    [Fact]
    public void AdapterRequestsAnswerThroughThePayload()
    {
        using (LedController controller = LedController.Open(null))
        using (SetLedTypeRequest set = new SetLedTypeRequest(1, LedControlMode.OneWire))
        using (GetLedTypeRequest get = new GetLedTypeRequest(1))
        {
            controller.RequestToAdapter(set);
            Assert.Equal((byte)LedControlMode.OneWire, controller.RequestToAdapter(get).Type);
        }
    }

    [Fact]
    public void ErrorCodesBecomeExceptions()
    {
        using (LedController controller = LedController.Open(null))
        {
            Assert.Throws<IOException>(() => LedController.Open(null));

            var tooLong = Assert.Throws<LedLibraryException>(() => controller.Write(Enumerable.Repeat(new LedInfo(Color.Red), controller.TotalLeds + 1)));
            Assert.Equal(LibQLedResultCode.QLED_ERROR_BADPARAM, tooLong.ErrorCode);
            // The code is kept in LastError as well as carried by the exception.
            Assert.Equal(LibQLedResultCode.QLED_ERROR_BADPARAM, controller.LastError);

            Assert.Equal(0u, controller.ReadFlashData().NumberOfPatterns);
            // With no patterns in flash, index 0 gives the library's exception, not
            // ArgumentOutOfRangeException as AutoPatterns does past its end.
            Assert.Throws<LedLibraryException>(() => controller.FlashPatterns[0]);

            Assert.Throws<LedLibraryException>(() => controller.Mode = (PlaybackMode)0x40);
            // A refused mode leaves the controller in Host.
            Assert.Equal(PlaybackMode.Host, controller.Mode);
        }
        // With no controller open, an unknown name still fails with IOException.
        Assert.Throws<IOException>(() => LedController.Open("no such adapter"));
    }
}
