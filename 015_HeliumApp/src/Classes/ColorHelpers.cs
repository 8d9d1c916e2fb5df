/*
 * Converts colours between byte RGB and HSL, with H in whole degrees and S and L as fractions from
 * 0 to 1. RgbToHsl scales the channels to 0..1 and derives lightness, saturation and hue from the
 * largest and smallest channel. HslToRgb rebuilds each channel through HueToRgb, sampling hues a
 * third of a turn apart. Both directions truncate instead of rounding, so a round trip can drift
 * by a degree or one channel step.
 */
using System;


namespace Helium.App.Classes
{
    public struct Rgb
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public Rgb(byte r, byte g, byte b)
        {
            this.R = r;
            this.G = g;
            this.B = b;
        }

        public readonly bool Equals(Rgb rgb)
        {
            return (this.R == rgb.R && this.G == rgb.G && this.B == rgb.B);
        }
    }

    public struct Hsl
    {
        public int H { get; set; }
        public float S { get; set; }
        public float L { get; set; }

        public Hsl(int h, float s, float l)
        {
            this.H = h;
            this.S = s;
            this.L = l;
        }

        public readonly bool Equals(Hsl hsl)
        {
            return (this.H == hsl.H && this.S == hsl.S && this.L == hsl.L);
        }
    }

    public static class ColorHelpers
    {
        public static Hsl RgbToHsl(Rgb rgb)
        {
            Hsl hsl = new();

            float r = (rgb.R / 255.0f);
            float g = (rgb.G / 255.0f);
            float b = (rgb.B / 255.0f);

            float min = Math.Min(Math.Min(r, g), b);
            float max = Math.Max(Math.Max(r, g), b);
            float delta = max - min;

            hsl.L = (max + min) / 2;

            // Equal channels mean a grey with no hue, so H and S are both set to 0.
            if (delta == 0)
            {
                hsl.H = 0;
                hsl.S = 0.0f;
            }
            else
            {
                // Below or at half lightness delta is divided by max+min, above it by the
                // complement; pure red (255,0,0) gives L 0.5 and S 1/1 = 1.
                hsl.S = (hsl.L <= 0.5) ? (delta / (max + min)) : (delta / (2 - max - min));

                float hue;

                if (r == max)
                {
                    hue = ((g - b) / 6) / delta;
                }
                else if (g == max)
                {
                    hue = (1.0f / 3) + ((b - r) / 6) / delta;
                }
                else
                {
                    hue = (2.0f / 3) + ((r - g) / 6) / delta;
                }

                // Only the red branch can go below zero (when b exceeds g), and one wrap brings it
                // back into 0..1.
                if (hue < 0)
                    hue += 1;
                if (hue > 1)
                    hue -= 1;

                // Truncated to whole degrees, so half a turn gives 180.
                hsl.H = (int)(hue * 360);
            }

            return hsl;
        }

        public static Rgb HslToRgb(Hsl hsl)
        {
            float r;
            float g;
            float b;

            if (hsl.S == 0)
            {
                // Grey: every channel takes the lightness scaled to 0..255, truncated by the byte
                // cast.
                r = g = b = (byte)(hsl.L * 255);
            }
            else
            {
                float v1, v2;
                float hue = (float)hsl.H / 360;

                // v2 and v1 are the upper and lower channel bounds; H 0, S 1, L 0.5 gives v2 1 and
                // v1 0, so red is 255 and green 0.
                v2 = (hsl.L < 0.5) ? (hsl.L * (1 + hsl.S)) : ((hsl.L + hsl.S) - (hsl.L * hsl.S));
                v1 = 2 * hsl.L - v2;

                r = 255 * HueToRgb(v1, v2, hue + (1.0f / 3));
                g = 255 * HueToRgb(v1, v2, hue);
                b = 255 * HueToRgb(v1, v2, hue - (1.0f / 3));
            }

            return new((byte)r, (byte)g, (byte)b);
        }

        private static float HueToRgb(float v1, float v2, float vH)
        {
            if (vH < 0)
                vH += 1;

            if (vH > 1)
                vH -= 1;

            // Piecewise ramp: rises from v1 to v2 over the first sixth of a turn, holds v2 up to
            // one half, falls back until two thirds, then stays at v1.
            if ((6 * vH) < 1)
                return (v1 + (v2 - v1) * 6 * vH);

            if ((2 * vH) < 1)
                return v2;

            if ((3 * vH) < 2)
                return (v1 + (v2 - v1) * ((2.0f / 3) - vH) * 6);

            return v1;
        }
    }
}
