namespace Helium.App.Classes
{
    /// <summary>
    /// The MPEG audio header tables, indexed by the header's raw bits: version (0 = MPEG-2.5, 1 = reserved,
    /// 2 = MPEG-2, 3 = MPEG-1), layer (0 = reserved, 1 = Layer III, 2 = Layer II, 3 = Layer I) and the bitrate or
    /// sample-rate index. Bitrates are in kbit/s; 0 stands for free, bad and reserved values.
    /// </summary>
    public static class MpegConstants
    {
        private static readonly int[] V1L1 = { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448, 0 };
        private static readonly int[] V1L2 = { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384, 0 };
        private static readonly int[] V1L3 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
        private static readonly int[] V2L1 = { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256, 0 };
        private static readonly int[] V2L23 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

        public static readonly int[,,] MPEG_BIT_RATE = BuildBitRates();

        public static readonly int[,] MPEG_SAMPLE_RATE =
        {
            { 11025, 12000, 8000, 0 },
            { 0, 0, 0, 0 },
            { 22050, 24000, 16000, 0 },
            { 44100, 48000, 32000, 0 },
        };

        private static int[,,] BuildBitRates()
        {
            var rates = new int[4, 4, 16];
            for (int i = 0; i < 16; i++)
            {
                foreach (int version in new[] { 0, 2 })
                {
                    rates[version, 3, i] = V2L1[i];
                    rates[version, 2, i] = V2L23[i];
                    rates[version, 1, i] = V2L23[i];
                }

                rates[3, 3, i] = V1L1[i];
                rates[3, 2, i] = V1L2[i];
                rates[3, 1, i] = V1L3[i];
            }

            return rates;
        }
    }
}
