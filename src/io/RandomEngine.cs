/*
 * Builds random names from one shared Random: lowercase letters, then a number, then two uppercase
 * letters.
 */
using System;
using System.Linq;
using System.Text;

namespace PMisuseAn.io
{
    class RandomEngine
    {
        private static readonly Random random = new Random();

        static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // 26 × NextDouble() + 65 lies in [65, 91), so the floor is a code from 65 to 90,
                // an uppercase letter A to Z.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }

        static int RandomNumber(int min, int max)
        {
            return random.Next(min, max);
        }

        public static string GetUniqueName(int range)
        {
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append(RandomString(range, true));
            // Next's upper bound is exclusive, so the number is 1 to 9998. With range 3, a result
            // looks like "kqz482MT".
            sBuilder.Append(RandomNumber(1, 9999));
            sBuilder.Append(RandomString(2, false));
            return sBuilder.ToString();
        }
    }
}
