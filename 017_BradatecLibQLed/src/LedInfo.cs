using System.Drawing;

namespace Bradatec.LibQLed
{
    /// <summary>
    /// One LED of a frame for LedController.Write: its color, sent to the adapter as the raw bytes
    /// red, green, blue.
    /// </summary>
    public class LedInfo
    {
        public Color Color { get; private set; }

        public byte[] Raw
        {
            get { return new byte[] { Color.R, Color.G, Color.B }; }
        }

        public LedInfo(Color color)
        {
            Color = color;
        }
    }
}
