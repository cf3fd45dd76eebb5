// Stand-in for the Lockstep fixed-point library: 16.16 fixed-point numbers in a long, Vector2d, the FixedNumber attribute.
// Some scripts (AIEnvironment, HasEnergy, IsLeftSideUnderAttack, UnitAnimator) use Vector2d and the extensions with no using: the library is visible everywhere.
global using Lockstep;
using System;
using System.Globalization;
using UnityEngine;

namespace Lockstep
{
    public static class FixedMath
    {
        public const int SHIFT_AMOUNT = 16;
        public const long One = 1L << SHIFT_AMOUNT;
        public const long Half = One / 2;
        public const long POINT_FIVE = Half;

        public static long Create(int value)
        {
            return (long)value << SHIFT_AMOUNT;
        }

        public static long Create(long value)
        {
            return value << SHIFT_AMOUNT;
        }

        public static long Create(float value)
        {
            return (long)Math.Round((double)value * One);
        }

        public static long Create(double value)
        {
            return (long)Math.Round(value * One);
        }

        public static long Mul(long a, long b)
        {
            return (a * b) >> SHIFT_AMOUNT;
        }

        public static long Div(long a, long b)
        {
            return (a << SHIFT_AMOUNT) / b;
        }

        // Not clamped: t may lie outside 0..1.
        public static long Lerp(long from, long to, long t)
        {
            return from + Mul(to - from, t);
        }

        public static int RoundToInt(long value)
        {
            return (int)((value + Half) >> SHIFT_AMOUNT);
        }

        public static string GetString(long value, int decimals)
        {
            return Math.Round((double)value / One, decimals).ToString(CultureInfo.InvariantCulture);
        }

        // Square root of a raw value: sqrt of a 2^32-scaled square is a 16.16 number.
        internal static long Sqrt(long raw)
        {
            if (raw <= 0) return 0;
            ulong n = (ulong)raw, r = 0, bit = 1UL << 62;
            while (bit > n) bit >>= 2;
            while (bit != 0)
            {
                if (n >= r + bit)
                {
                    n -= r + bit;
                    r = (r >> 1) + bit;
                }
                else
                {
                    r >>= 1;
                }
                bit >>= 2;
            }
            return (long)r;
        }

        public static float ToFloat(this long value)
        {
            return (float)((double)value / One);
        }

        public static int ToInt(this long value)
        {
            return (int)(value >> SHIFT_AMOUNT);
        }

        // Raw product: scale 2^32, to compare with SqrDistance(Vector2d).
        public static long Pow2(this long value)
        {
            return value * value;
        }

        public static double ToFormattedDouble(this long value)
        {
            return Math.Round((double)value / One, 2);
        }

        public static class Trig
        {
            public static long Atan2(long y, long x)
            {
                return Create(Math.Atan2(y, x));
            }
        }
    }

    [Serializable]
    public struct Vector2d
    {
        public long x;
        public long y;

        public static readonly Vector2d one = new Vector2d(FixedMath.One, FixedMath.One);
        public static readonly Vector2d zero = new Vector2d(0L, 0L);

        public Vector2d(long x, long y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2d(double x, double y)
        {
            this.x = FixedMath.Create(x);
            this.y = FixedMath.Create(y);
        }

        public Vector2d(float x, float y)
        {
            this.x = FixedMath.Create(x);
            this.y = FixedMath.Create(y);
        }

        public Vector2d(Vector2 v)
        {
            x = FixedMath.Create(v.x);
            y = FixedMath.Create(v.y);
        }

        public long Distance(Vector2d other)
        {
            return FixedMath.Sqrt(SqrDistance(other));
        }

        // Raw: scale 2^32.
        public long SqrDistance(Vector2d other)
        {
            long dx = other.x - x, dy = other.y - y;
            return dx * dx + dy * dy;
        }

        // 16.16.
        public long SqrDistance(long otherX, long otherY)
        {
            long dx = otherX - x, dy = otherY - y;
            return (dx * dx + dy * dy) >> FixedMath.SHIFT_AMOUNT;
        }

        public long Min()
        {
            return x < y ? x : y;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x.ToFloat(), y.ToFloat());
        }

        public Vector3 ToVector3(float z = 0)
        {
            return new Vector3(x.ToFloat(), y.ToFloat(), z);
        }

        public static Vector2d operator +(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x + b.x, a.y + b.y);
        }

        public static Vector2d operator -(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x - b.x, a.y - b.y);
        }

        public static Vector2d operator *(Vector2d a, long f)
        {
            return new Vector2d(FixedMath.Mul(a.x, f), FixedMath.Mul(a.y, f));
        }

        public override string ToString()
        {
            return "(" + FixedMath.GetString(x, 2) + ", " + FixedMath.GetString(y, 2) + ")";
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FixedNumberAttribute : PropertyAttribute
    {
        public bool Timescaled { get; private set; }
        public bool Ranged { get; private set; }
        public long Min { get; private set; }
        public long Max { get; private set; }

        public FixedNumberAttribute()
        {
        }

        public FixedNumberAttribute(bool timescaled, bool ranged, long min, long max)
        {
            Timescaled = timescaled;
            Ranged = ranged;
            Min = min;
            Max = max;
        }
    }
}
