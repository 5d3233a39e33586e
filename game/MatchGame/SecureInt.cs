/*
 * Stores an integer shifted by a random offset from 1 to 999, so the stored field differs from the
 * value it represents; GetValue subtracts the offset back. Each operator decodes its operands,
 * computes the result, and wraps it in a new SecureInt with a fresh offset.
 */
using System;
using Debug = UnityEngine.Debug;

namespace MatchGame
{
    public struct SecureInt
    {
        /// <summary>
        /// A default SecureInt has offset 0 and value 0, so GetValue returns 0.
        /// </summary>
        private int offset;
        private int value;

        public SecureInt(int value)
        {
            this.offset = UnityEngine.Random.Range(1, 1000);
            // Unchecked int addition wraps on overflow and GetValue's subtraction wraps back, so a
            // value near int.MaxValue still decodes correctly.
            this.value = value + this.offset;
        }

        public int GetValue()
        {
            return value - offset;
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }

        public static SecureInt operator +(SecureInt v1, SecureInt v2)
        {
            int value = v1.GetValue() + v2.GetValue();
            return new SecureInt(value);
        }

        public static SecureInt operator -(SecureInt v1, SecureInt v2)
        {
            int value = v1.GetValue() - v2.GetValue();
            return new SecureInt(value);
        }

        public static SecureInt operator ++(SecureInt v1)
        {
            return new SecureInt(v1.GetValue() + 1);
        }

        public static SecureInt operator --(SecureInt v1)
        {
            return new SecureInt(v1.GetValue() - 1);
        }
    }
}
