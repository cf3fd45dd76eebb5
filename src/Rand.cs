/// <summary>
/// The match's deterministic random (xorshift), seeded the same on every client.
/// </summary>
public static class Rand
{
    private static uint state = 2463534242;

    public static void InitState(int seed) {
        state = (uint)seed;
        if (state == 0) {
            state = 2463534242;
        }
    }

    private static uint Next() {
        state ^= state << 13;
        state ^= state >> 17;
        state ^= state << 5;
        return state;
    }

    public static int Range(int maxExclusive) {
        return (int)(Next() % (uint)maxExclusive);
    }

    public static int Range(int min, int maxExclusive) {
        return min + Range(maxExclusive - min);
    }
}
