// Stand-in for the third-party EasingFunction script the game used: easing curves written from their names and callers.
using System;

public static class EasingFunction
{
    public enum Ease
    {
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuart,
        EaseOutQuart,
        EaseInOutQuart,
        EaseInQuint,
        EaseOutQuint,
        EaseInOutQuint,
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
        EaseInExpo,
        EaseOutExpo,
        EaseInOutExpo,
        EaseInCirc,
        EaseOutCirc,
        EaseInOutCirc,
        Linear,
        Spring,
        EaseInBounce,
        EaseOutBounce,
        EaseInOutBounce,
        EaseInBack,
        EaseOutBack,
        EaseInOutBack,
        EaseInElastic,
        EaseOutElastic,
        EaseInOutElastic
    }

    private const float BackOvershoot = 1.70158f;
    private const float ExpoFloor = 1f / 1024f; // 2^-10, subtracted so Expo curves hit 0 and 1 exactly

    // ---- Normalised curves: t in 0..1 maps 0 -> 0 and 1 -> 1 ----

    private static float Lerp(float start, float end, float t)
    {
        return start + (end - start) * t;
    }

    private static float InPow(float t, int n)
    {
        return MathF.Pow(t, n);
    }

    private static float OutPow(float t, int n)
    {
        return 1f - MathF.Pow(1f - t, n);
    }

    private static float InOutPow(float t, int n)
    {
        return t < 0.5f ? InPow(2f * t, n) / 2f : 1f - InPow(2f - 2f * t, n) / 2f;
    }

    private static float InExpo(float t)
    {
        // The public EasingFunction script's EaseInExpo does not subtract this floor, so there
        // value 0 gives start plus 1/1024 of the span rather than start.
        return (MathF.Pow(2f, 10f * (t - 1f)) - ExpoFloor) / (1f - ExpoFloor);
    }

    private static float OutExpo(float t)
    {
        return 1f - InExpo(1f - t);
    }

    private static float InElastic(float t, float period)
    {
        float shift = period / 4f;
        return -InExpo(t) * MathF.Sin((t - 1f - shift) * 2f * MathF.PI / period);
    }

    private static float OutBounce(float t)
    {
        const float k = 7.5625f;
        const float d = 2.75f;
        if (t < 1f / d)
        {
            return k * t * t;
        }
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return k * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return k * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return k * t * t + 0.984375f;
    }

    private static float InBack(float t, float s)
    {
        return t * t * ((s + 1f) * t - s);
    }

    // ---- Public easing functions: value 0 gives start, value 1 gives end ----

    public static float EaseInQuad(float start, float end, float value)
    {
        return Lerp(start, end, InPow(value, 2));
    }

    public static float EaseOutQuad(float start, float end, float value)
    {
        return Lerp(start, end, OutPow(value, 2));
    }

    public static float EaseInOutQuad(float start, float end, float value)
    {
        return Lerp(start, end, InOutPow(value, 2));
    }

    public static float EaseInCubic(float start, float end, float value)
    {
        return Lerp(start, end, InPow(value, 3));
    }

    public static float EaseOutCubic(float start, float end, float value)
    {
        return Lerp(start, end, OutPow(value, 3));
    }

    public static float EaseInOutCubic(float start, float end, float value)
    {
        return Lerp(start, end, InOutPow(value, 3));
    }

    public static float EaseInQuart(float start, float end, float value)
    {
        return Lerp(start, end, InPow(value, 4));
    }

    public static float EaseOutQuart(float start, float end, float value)
    {
        return Lerp(start, end, OutPow(value, 4));
    }

    public static float EaseInOutQuart(float start, float end, float value)
    {
        return Lerp(start, end, InOutPow(value, 4));
    }

    public static float EaseInQuint(float start, float end, float value)
    {
        return Lerp(start, end, InPow(value, 5));
    }

    public static float EaseOutQuint(float start, float end, float value)
    {
        return Lerp(start, end, OutPow(value, 5));
    }

    public static float EaseInOutQuint(float start, float end, float value)
    {
        return Lerp(start, end, InOutPow(value, 5));
    }

    public static float EaseInSine(float start, float end, float value)
    {
        return Lerp(start, end, 1f - MathF.Cos(value * MathF.PI / 2f));
    }

    public static float EaseOutSine(float start, float end, float value)
    {
        return Lerp(start, end, MathF.Sin(value * MathF.PI / 2f));
    }

    public static float EaseInOutSine(float start, float end, float value)
    {
        return Lerp(start, end, (1f - MathF.Cos(value * MathF.PI)) / 2f);
    }

    public static float EaseInExpo(float start, float end, float value)
    {
        return Lerp(start, end, InExpo(value));
    }

    public static float EaseOutExpo(float start, float end, float value)
    {
        return Lerp(start, end, OutExpo(value));
    }

    public static float EaseInOutExpo(float start, float end, float value)
    {
        float t = value < 0.5f ? InExpo(2f * value) / 2f : 0.5f + OutExpo(2f * value - 1f) / 2f;
        return Lerp(start, end, t);
    }

    public static float EaseInCirc(float start, float end, float value)
    {
        return Lerp(start, end, 1f - MathF.Sqrt(1f - value * value));
    }

    public static float EaseOutCirc(float start, float end, float value)
    {
        float u = value - 1f;
        return Lerp(start, end, MathF.Sqrt(1f - u * u));
    }

    public static float EaseInOutCirc(float start, float end, float value)
    {
        float u = 2f * value;
        float t = value < 0.5f
            ? (1f - MathF.Sqrt(1f - u * u)) / 2f
            : (1f + MathF.Sqrt(1f - (u - 2f) * (u - 2f))) / 2f;
        return Lerp(start, end, t);
    }

    public static float Linear(float start, float end, float value)
    {
        return Lerp(start, end, value);
    }

    /// <summary>
    /// The public script's Spring clamps value to 0..1 and uses a different, sine-based curve; this
    /// stub clamps nothing and follows its own formula, so values between the ends differ.
    /// </summary>
    public static float Spring(float start, float end, float value)
    {
        // Damped oscillation: rises quickly, overshoots about 17%, then settles exactly on end.
        float t = 1f - MathF.Pow(1f - value, 4) * MathF.Cos(2.5f * MathF.PI * value);
        return Lerp(start, end, t);
    }

    public static float EaseInBounce(float start, float end, float value)
    {
        return Lerp(start, end, 1f - OutBounce(1f - value));
    }

    public static float EaseOutBounce(float start, float end, float value)
    {
        return Lerp(start, end, OutBounce(value));
    }

    public static float EaseInOutBounce(float start, float end, float value)
    {
        float t = value < 0.5f
            ? (1f - OutBounce(1f - 2f * value)) / 2f
            : (1f + OutBounce(2f * value - 1f)) / 2f;
        return Lerp(start, end, t);
    }

    public static float EaseInBack(float start, float end, float value)
    {
        return Lerp(start, end, InBack(value, BackOvershoot));
    }

    public static float EaseOutBack(float start, float end, float value)
    {
        return Lerp(start, end, 1f - InBack(1f - value, BackOvershoot));
    }

    public static float EaseInOutBack(float start, float end, float value)
    {
        float s = BackOvershoot * 1.525f;
        float t = value < 0.5f
            ? InBack(2f * value, s) / 2f
            : 1f - InBack(2f - 2f * value, s) / 2f;
        return Lerp(start, end, t);
    }

    public static float EaseInElastic(float start, float end, float value)
    {
        return Lerp(start, end, InElastic(value, 0.3f));
    }

    public static float EaseOutElastic(float start, float end, float value)
    {
        return Lerp(start, end, 1f - InElastic(1f - value, 0.3f));
    }

    public static float EaseInOutElastic(float start, float end, float value)
    {
        float t = value < 0.5f
            ? InElastic(2f * value, 0.45f) / 2f
            : 1f - InElastic(2f - 2f * value, 0.45f) / 2f;
        return Lerp(start, end, t);
    }
}
