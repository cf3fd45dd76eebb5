public static class FloatExtensions
{
    // Maps v linearly from [inMin, inMax] to [outMin, outMax].
    public static float Map(this float v, float inMin, float inMax, float outMin, float outMax)
    {
        return outMin + (v - inMin) * (outMax - outMin) / (inMax - inMin);
    }
}
