/*
 * Holds the settings and fills them with defaults on construction: each of the MAX_CHANNELS
 * channels starts enabled, unnamed and with a palette colour. The scalar fields hold IDs from
 * Const's lists.
 */
using System.Drawing;

namespace RENRITIA
{
    /// <summary>The program's settings: per-channel name, colour (Win32) and enable, and the view and run choices.</summary>
    public class Config
    {
        private static readonly Color[] PALETTE = {
            Color.Yellow, Color.Lime, Color.Cyan, Color.Magenta, Color.Orange, Color.DeepSkyBlue, Color.Red,
            Color.White, Color.SpringGreen, Color.Violet };

        public string[] ChannelName = new string[Const.MAX_CHANNELS];
        public int[] ChannelColor = new int[Const.MAX_CHANNELS];
        public bool[] ChannelEnable = new bool[Const.MAX_CHANNELS];
        public int nXTime = 0;
        public int Rate = Const.__1s;
        public int Div = 60;
        public int nLineStyle = 0;
        /// <summary>
        /// 4 is the ID of the Page entry in G_TrackingStyle.
        /// </summary>
        public int nTrackStyle = 4;
        public int nSuffix = 0;
        public int nTraceWidth = 1;

        public Config()
        {
            for (int i = 0; i < Const.MAX_CHANNELS; i++)
            {
                ChannelName[i] = "";
                // The palette repeats every ten channels, so channel index 10 gets Yellow again;
                // ToWin32 stores each colour as an int.
                ChannelColor[i] = ColorTranslator.ToWin32(PALETTE[i % PALETTE.Length]);
                ChannelEnable[i] = true;
            }
        }
    }
}
