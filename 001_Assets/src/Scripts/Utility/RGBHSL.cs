/*
 * Converts between Unity RGB colors and hue, saturation and lightness, with hue given as a 0 to 1
 * fraction of the color wheel and alpha ignored on input and set to 1 on output.
 */
using UnityEngine;

public class RGBHSL
{

    public static Color HSL2RGB(float h, float sl, float l)
    {
        float v;
        float r, g, b;
        r = l;   // default to gray
        g = l;
        b = l;
        // v is the largest channel and m the smallest. For h 0, s 1, l 0.5 this gives v 1 and m 0.
        // Lightness 0 gives v 0, so the default gray, which is black, is returned.
        v = (l <= 0.5f) ? (l * (1.0f + sl)) : (l + sl - l * sl);
        if (v > 0)
        {
            float m;
            float sv;
            int sextant;
            float fract, vsf, mid1, mid2;

            m = l + l - v;
            sv = (v - m) / v;
            // Hue is wrapped into one turn and split into six sectors. h 0.5 gives 3.0, which is
            // sextant 3 with fract 0, so r = m, g = mid2 = v and b = v: cyan when v is 1 and m is
            // 0.
            h = (h % 1.0f) * 6.0f;
            sextant = (int)h;
            fract = h - sextant;
            vsf = v * sv * fract;
            mid1 = m + vsf;
            mid2 = v - vsf;

            // In each sector one channel is v and one is m, and the third ramps between them by
            // fract.
            switch (sextant)
            {
                case 0:
                    r = v;
                    g = mid1;
                    b = m;
                    break;
                case 1:
                    r = mid2;
                    g = v;
                    b = m;
                    break;
                case 2:
                    r = m;
                    g = v;
                    b = mid1;
                    break;
                case 3:
                    r = m;
                    g = mid2;
                    b = v;
                    break;
                case 4:
                    r = mid1;
                    g = m;
                    b = v;
                    break;
                case 5:
                    r = v;
                    g = m;
                    b = mid2;
                    break;
            }
        }
        Color rgb = new Color(r, g, b, 1.0f);
        return rgb;
    }

    // 颜色从RGB转换为Hue, Saturation, Lightness(色相 饱和度 亮度)
    // 返回结果之间无量纲--值-0到1
    // R, G, B是 之间或0和1之间
    public static void RGB2HSL(Color rgb, out float h, out float s, out float l)
    {
        float r = rgb.r;
        float g = rgb.g;
        float b = rgb.b;
        h = 0f;
        s = 0f;
        l = 0f;
        float v;
        float m;
        float vm;
        float r2, g2, b2;

        v = Mathf.Max(r, g);
        v = Mathf.Max(v, b);
        m = Mathf.Min(r, g);
        m = Mathf.Min(m, b);
        // Lightness is the midpoint of the largest and smallest channels.
        l = (m + v) / 2.0f;
        // Black returns all zeros, and a gray (vm 0) returns with hue and saturation 0.
        if (l <= 0.0f) return;
        vm = v - m;
        s = vm;
        if (s > 0.0f)
        {
            s = (l <= 0.5f) ? (s / (v + m)) : (s / (2.0f - v - m));
        }
        else
        {
            return;
        }
        // Each value measures how far that channel sits below the maximum, scaled by the range.
        r2 = (v - r) / vm;
        g2 = (v - g) / vm;
        b2 = (v - b) / vm;
        // Pure red (1, 0, 0) takes the first branch with g == m, giving 5 + b2 = 6 and h = 1 after
        // dividing by 6; the % 1 in HSL2RGB maps that back to 0.
        if (r == v)
            h = (g == m ? 5.0f + b2 : 1.0f - g2);
        else if (g == v)
            h = (b == m ? 1.0f + r2 : 3.0f - b2);
        else
            h = (r == m ? 3.0f + g2 : 5.0f - r2);
        h = h / 6;
    }
}
