/*
 * Shared helpers: a char-repeat extension that indents debug logs of node trees, number
 * formatting, and a stateless math class. The math class covers hash noise, plain and eased
 * interpolation, distance and overlap tests, angles, stepping toward a target, colour from packed
 * hex, and wrap-around. Each ease function maps a progress value, normally 0 to 1, to an eased
 * progress. Lerp_ease picks one of them by an EaseMethods value before it interpolates.
 */
using UnityEngine;

public static class StringExtensions {
    /// <summary>
    /// '-'.Repeat(3) gives "---". A negative n makes the string constructor throw.
    /// </summary>
    public static string Repeat(this char c, int n) {
        return new string(c, n);
    }
}

public class NMUtils {

    public NMUtils() {}

    public static void LogNode(FNode node, int depth = 1) {
        // Compares the exact runtime type, so subclasses such as Particle, which derives from
        // FSprite, skip this branch and fall to the last one.
        if (node.GetType() == typeof(FSprite)) {
            var sprite = node as FSprite;
            // Prefixes one dash per depth level. At depth 2, a sprite logs as "--" followed by its
            // ToString, its coordinates and its element name.
            Debug.Log((string.Empty + '-'.Repeat(depth) + sprite) + ", (" + sprite.x + ", " + sprite.y + "), " + sprite.element.name);
        }
        else if (node.GetType() == typeof(FLabel)) {
            var label = node as FLabel;
            Debug.Log((string.Empty + '-'.Repeat(depth) + label) + ", (" + label.x + ", " + label.y + "), " + label.text);
        }
        else
        {
            Debug.Log(string.Empty + '-'.Repeat(depth) + node);
        }
    }

    public static void LogContainer(FContainer container, int depth = 1) {
        // The container logs at the given depth before its children, which go one level deeper.
        // Nested containers recurse, so a grandchild of a root logged at depth 1 shows three
        // dashes.
        LogNode(container, depth);
        for (int i = 0; i < container.GetChildCount(); i++) {
            var node = container.GetChildAt(i);
            if (node is FContainer) {
                LogContainer(node as FContainer, depth + 1);
            } else {
                LogNode(node, depth + 1);
            }
        }
    }

    /// <summary>
    /// Adds group separators and keeps at least one digit: 1234567 gives "1,234,567" and 0 gives
    /// "0". The separator comes from the current culture.
    /// </summary>
    public static string GetFormattedValue(int distance) {
        return distance.ToString("#,##0");
    }
}

public class NMMath
{
    public const float HALF_PI = Mathf.PI * 0.5f;
    public const float PI = Mathf.PI;

    /// <summary>
    /// The same x always gives the same value. In the default unchecked context the products wrap
    /// on overflow. The mask keeps a non-negative 31-bit result, and dividing by 2^30 yields 0 up
    /// to just under 2, so the return lies in (-1, 1].
    /// </summary>
    public static float noise(int x) {
        x = (x << 13) ^ x;
        return (float)(1.0 - ( (x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f);
    }

    /// <summary>
    /// Same hash as noise, folded into [0, 1] by the absolute value.
    /// </summary>
    public static float noiseAbs(int x) {
        x = (x << 13) ^ x;
        return Mathf.Abs((float)(1.0 - ( (x * (x * x * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0f));
    }

    /// <summary>
    /// t is not clamped, so it extrapolates: Lerp(10, 20, 0.5) is 15 and Lerp(10, 20, 2) is 30.
    /// </summary>
    public static float Lerp(float a, float b, float t)
    {
        return a + t * (b - a);
    }

    /// <summary>
    /// Any method value without a case below leaves t unchanged, which gives plain linear
    /// interpolation.
    /// </summary>
    public static float Lerp_ease(float a, float b, float t, EaseMethods method) {
        var easeProg = t;
        switch (method) {
            // EaseFixed returns 0, so with this method the result always equals a.
            case EaseMethods.easeMethodFixed:
                easeProg = EaseFixed(easeProg);
                break;
            case EaseMethods.easeMethodInQuad:
                easeProg = EaseInQuad(easeProg);
                break;
            case EaseMethods.easeMethodOutQuad:
                easeProg = EaseOutQuad(easeProg);
                break;
            case EaseMethods.easeMethodInOutQuad:
                easeProg = EaseInOutQuad(easeProg);
                break;
            case EaseMethods.easeMethodInCubic:
                easeProg = EaseInCubic(easeProg);
                break;
            case EaseMethods.easeMethodOutCubic:
                easeProg = EaseOutCubic(easeProg);
                break;
            case EaseMethods.easeMethodInOutCubic:
                easeProg = EaseInOutCubic(easeProg);
                break;
            case EaseMethods.easeMethodInQuart:
                easeProg = EaseInQuart(easeProg);
                break;
            case EaseMethods.easeMethodOutQuart:
                easeProg = EaseOutQuart(easeProg);
                break;
            case EaseMethods.easeMethodInOutQuart:
                easeProg = EaseInOutQuart(easeProg);
                break;
            case EaseMethods.easeMethodInQuint:
                easeProg = EaseInQuint(easeProg);
                break;
            case EaseMethods.easeMethodOutQuint:
                easeProg = EaseOutQuint(easeProg);
                break;
            case EaseMethods.easeMethodInOutQuint:
                easeProg = EaseInOutQuint(easeProg);
                break;
            case EaseMethods.easeMethodInSine:
                easeProg = EaseInSine(easeProg);
                break;
            case EaseMethods.easeMethodOutSine:
                easeProg = EaseOutSine(easeProg);
                break;
            case EaseMethods.easeMethodInOutSine:
                easeProg = EaseInOutSine(easeProg);
                break;
            case EaseMethods.easeMethodInExpo:
                easeProg = EaseInExpo(easeProg);
                break;
            case EaseMethods.easeMethodOutExpo:
                easeProg = EaseOutExpo(easeProg);
                break;
            case EaseMethods.easeMethodInOutExpo:
                easeProg = EaseInOutExpo(easeProg);
                break;
            case EaseMethods.easeMethodInCirc:
                easeProg = EaseInCirc(easeProg);
                break;
            case EaseMethods.easeMethodOutCirc:
                easeProg = EaseOutCirc(easeProg);
                break;
            case EaseMethods.easeMethodInOutCirc:
                easeProg = EaseInOutCirc(easeProg);
                break;
            case EaseMethods.easeMethodInElastic:
                easeProg = EaseInElastic(easeProg);
                break;
            case EaseMethods.easeMethodOutElastic:
                easeProg = EaseOutElastic(easeProg);
                break;
            case EaseMethods.easeMethodInBack:
                easeProg = EaseInBack(easeProg);
                break;
            case EaseMethods.easeMethodOutBack:
                easeProg = EaseOutBack(easeProg);
                break;
            case EaseMethods.easeMethodInOutBack:
                easeProg = EaseInOutBack(easeProg);
                break;
            case EaseMethods.easeMethodOutBounce:
                easeProg = EaseOutBounce(easeProg);
                break;
        }
        return NMMath.Lerp(a, b, easeProg);
    }

    public static float Lerp_clamp_ease(float a, float b, float t, EaseMethods method) {
        // Clamping keeps progress in 0..1, but overshooting eases can still leave the a..b span.
        // EaseInBack(0.5) is about -0.088, so with a = 0 and b = 100 the result is about -8.8.
        return NMMath.Lerp_ease(a, b, Mathf.Clamp01(t), method);
    }

    public static float calcDistance(float x1, float y1, float x2, float y2)
    {
        var xdif = x1 - x2;
        var ydif = y1 - y2;
        return Mathf.Sqrt((xdif * xdif) + (ydif * ydif));
    }

    /// <summary>
    /// Skips the square root, so compare the result only against squared thresholds: points 3 and 4
    /// apart give 25.
    /// </summary>
    public static float calcSquaredDistance(float x1, float y1, float x2, float y2)
    {
        var xdif = x1 - x2;
        var ydif = y1 - y2;
        return (xdif * xdif) + (ydif * ydif);
    }

    public static bool CirclesIntersect(float cx1, float cy1, float cr1, float cx2, float cy2, float cr2) {
        var dx = cx2 - cx1;
        var dy = cy2 - cy1;
        var totalR = cr1 + cr2;
        // The strict comparison means touching circles don't count. Centres (0, 0) and (3, 4) with
        // radii 2 and 3 give 25 < 25, which is false.
        return dx * dx + dy * dy < totalR * totalR;
    }

    public static bool RectAndCircleIntersect(Rect rect, Vector2 circle, float radius) {
        // Clamping the centre into the rectangle finds the rectangle's closest point. A centre
        // inside gives distance 0, which overlaps for any radius above 0, while radius 0 never
        // overlaps.
        var testX = Mathf.Clamp(circle.x, rect.xMin, rect.xMax);
        var testY = Mathf.Clamp(circle.y, rect.yMin, rect.yMax);
        var distX = circle.x - testX;
        var distY = circle.y - testY;
        var dist = distX * distX + distY * distY;
        return dist < radius * radius;
    }

    public static bool RectAndCircleIntersect(float xMin, float xMax, float yMin, float yMax, float cx, float cy, float radius) {
        var testX = Mathf.Clamp(cx, xMin, xMax);
        var testY = Mathf.Clamp(cy, yMin, yMax);
        var distX = cx - testX;
        var distY = cy - testY;
        var dist = distX * distX + distY * distY;
        return dist < radius * radius;
    }

    public static float DegreesToRadians(float angle) {
        // 90 degrees gives about 1.5708.
        return angle / 180.0f * NMMath.PI;
    }

    public static float RadiansToDegrees(float angle) {
        return angle / NMMath.PI * 180.0f;
    }

    public static float CalcAngleFromVector(Vector2 v) {
        // Atan2 takes y first and returns radians from -pi to pi: (0, 1) gives pi/2 and (-1, 0)
        // gives pi.
        return Mathf.Atan2(v.y, v.x);
    }

    public static float S_curve(float t) {
        // Smoothstep: 0, 0.5 and 1 map to themselves, with zero slope at both ends. 0.25 gives
        // 0.15625.
        return t * t * (3 - 2 * t);
    }

    public static float C_curve(float t) {
        // Rises from 0 at t = 0 to 1 at t = 0.5, then falls back to 0 at t = 1.
        return Mathf.Sin(t * NMMath.PI);
    }

    /// <summary>
    /// Steps toward destValue by speed on each call without passing it. Merge(5, 6, 0.4) gives 5.4,
    /// and from 5.8 the next step clamps to 6.
    /// </summary>
    public static float Merge(float currentValue, float destValue, float speed) {

        if (currentValue == destValue) {
            return currentValue;
        }

        if (currentValue < destValue) {
            currentValue += speed;
            if (currentValue > destValue) {
                currentValue = destValue;
            }
        }
        else {
            currentValue -= speed;
            if (currentValue < destValue) {
                currentValue = destValue;
            }
        }

        return currentValue;
    }

    public static float EaseFixed(float x) {
        return 0f;
    }

    public static float EaseInQuad(float x) {
        return x * x;
    }

    public static float EaseOutQuad(float x) {
        return -x * (x - 2);
    }

    /// <summary>
    /// The second half pre-decrements output, and the following operand reads the decremented
    /// value. At x = 0.75, output becomes 0.5, giving -0.5 * (0.5 * -1.5 - 1) = 0.875.
    /// </summary>
    public static float EaseInOutQuad(float x) {
        var output = x * 2;
        if (output < 1.0f) return 0.5f * output * output;
        return -0.5f * ((--output) * (output - 2) - 1);
    }

    public static float EaseInCubic(float x) {
        return x * x * x;
    }

    public static float EaseOutCubic(float x) {
        // --x shifts the input to x - 1 before cubing: x = 0.5 gives -0.125 + 1 = 0.875.
        return (--x) * x * x + 1;
    }

    public static float EaseInOutCubic(float x) {
        // The second half shifts output by 2 so its cube is negative: x = 0.75 gives 0.5 * (-0.125
        // + 2) = 0.9375.
        var output = x * 2;
        if (output < 1.0f) return 0.5f * output * output * output;
        output -= 2;
        return 0.5f * (output * output * output + 2);
    }

    public static float EaseInQuart(float x) {
        return x * x * x * x;
    }

    public static float EaseOutQuart(float x) {
        return -((--x) * x * x * x - 1);
    }

    public static float EaseInOutQuart(float x) {
        var output = x * 2;
        if (output < 1.0f) return 0.5f * output * output * output * output;
        output -= 2;
        return -0.5f * (output * output * output * output - 2);
    }

    public static float EaseInQuint(float x) {
        return x * x * x * x * x;
    }

    public static float EaseOutQuint(float x) {
        return (--x) * x * x * x * x + 1;
    }

    public static float EaseInOutQuint(float x) {
        var output = x * 2;
        if (output < 1.0f) return 0.5f * output * output * output * output * output;
        output -= 2;
        return 0.5f * (output * output * output * output * output + 2);
    }

    public static float EaseInSine(float x) {
        // x = 0 gives 0 and x = 1 gives 1, since cos(pi/2) is 0.
        return -Mathf.Cos(x * (NMMath.PI * 0.5f)) + 1f;
    }

    public static float EaseOutSine(float x) {
        return Mathf.Sin(x * (NMMath.PI * 0.5f));
    }

    public static float EaseInOutSine(float x) {
        return -0.5f * (Mathf.Cos(NMMath.PI * x) - 1f);
    }

    public static float EaseInExpo( float x )
    {
        // At x = 0 this gives 2^-10, about 0.001, rather than 0. At x = 1 it gives 1.
        return Mathf.Pow(2, 10 * (x - 1));
    }

    public static float EaseOutExpo( float x )
    {
        return -Mathf.Pow(2, -10 * x ) + 1;
    }

    public static float EaseInOutExpo( float x )
    {
        var output = x * 2;
        if (output < 1.0f) return 0.5f * Mathf.Pow(2, 10 * (output - 1));
        // The second half moves output back to 0..1. At x = 1 the result is 0.5 * (2 - 2^-10),
        // about 0.9995.
        --output;
        return 0.5f * (-Mathf.Pow(2, -10 * output) + 2);
    }

    public static float EaseInCirc( float x )
    {
        // Inputs beyond -1..1 make 1 - x*x negative, and Mathf.Sqrt then returns NaN.
        return -Mathf.Sqrt(1 - x * x) + 1;
    }

    public static float EaseOutCirc( float x )
    {
        return Mathf.Sqrt(1 - ( x - 1 ) * ( x - 1));
    }

    public static float EaseInOutCirc( float x )
    {
        var output = x * 2;
        if (output < 1.0f) return -0.5f * (Mathf.Sqrt(1 - output * output) - 1);
        output -= 2;
        return 0.5f * (Mathf.Sqrt(1 - output * output) + 1);
    }

    public static float EaseInElastic( float x ) {
        var a = x - 1;
        // At x = 1, a is 0 and the sine argument is about -pi/2, so the result is 1. Earlier
        // values are damped by 2^(10a).
        return -(Mathf.Pow(2, 10 * a) * Mathf.Sin((a - 0.075000174f) * 2 * Mathf.PI / 0.3f));
    }

    public static float EaseOutElastic( float x ) {
        return Mathf.Pow(2, -10 * x) * Mathf.Sin((x - 0.075000174f) * 2 * Mathf.PI / 0.3f) + 1;
    }
    public static float EaseInBack( float x ) {

        // b sets how far the curve dips below 0: x = 0.5 gives 0.25 * (1.35079 - 1.70158), about
        // -0.088.
        const float b = 1.70158f;

        return x * x * ((b + 1) * x - b);
    }

    public static float EaseOutBack( float x )
    {
        const float b = 1.70158f;
        var a = x - 1;
        return a * a * ((b + 1) * a + b) + 1;
    }

    public static float EaseInOutBack( float x ) {
        var output = x * 2;
        const float b = 1.70158f * 1.525f;
        if (output < 1.0f) return 0.5f * (output * output * ((b + 1) * output - b));
        output -= 2;
        return 0.5f * (output * output * ((b + 1) * output + b)) + 1;
    }

    public static float EaseOutBounce(float x) {
        // Four parabolas split at 1/2.75, 2/2.75 and 2.5/2.75. Each touches 1 at its ends and dips
        // to a shallower trough: 0.75, 0.9375, then 0.984375. At x = 1, 7.5625 * (0.125/2.75)^2 +
        // 0.984375 = 1.
        if (x < (1 / 2.75f)) {
            return 7.5625f * x * x;
        }
        else if (x < (2 / 2.75f)) {
            x -= (1.5f / 2.75f);
            return 7.5625f * x * x + 0.75f;
        }
        else if (x < (2.5f / 2.75f)) {
            x -= (2.25f / 2.75f);
            return 7.5625f * x * x + 0.9375f;
        }
        else {
            x -= (2.625f / 2.75f);
            return 7.5625f * x * x + 0.984375f;
        }
    }

    public static Color GetColorFromHex(uint hex) {
        // Subtracting the shifted-back high part acts as a mask. 0xFF8000 gives r 255, g 128, b 0,
        // about (1, 0.502, 0) with alpha 1. Bits above the low 24 stay in r and push red past 1.
        var r = hex >> 16;
        var gb = hex - (r << 16);
        var g = gb >> 8;
        var b = gb - (g << 8);
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    public static Color MixColors(uint hex1, uint hex2, float progress) {
        var start = GetColorFromHex(hex1);
        var end = GetColorFromHex(hex2);
        // Color.Lerp clamps progress to 0..1, so 0.5 mixes the two colours equally.
        return Color.Lerp(start, end, progress);
    }

    public static int Wrap(int input, int range) {
        // C# % keeps the sign of input, so adding range and applying % again lands in 0..range-1.
        // Wrap(-1, 5) is 4 and Wrap(7, 5) is 2. A range of 0 throws for ints.
        return (input % range + range) % range;
    }

    public static float Wrap(float input, float range) {
        // Wrap(-0.5f, 2f) gives 1.5.
        return (input % range + range) % range;
    }
}
