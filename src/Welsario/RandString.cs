/*
 * Builds random strings of ASCII letters and digits by drawing a random character code for each
 * position.
 */
using System;

namespace Welsario
{
    class RandString
    {
        public char getRandomChar()
        {
            // Next(123) yields 0 to 122; the loop redraws any code outside 48–57, 65–90 and
            // 97–122. For example, 60 is rejected and 65 becomes A, so each of the 62 allowed
            // characters is equally likely.
            int chRand = m_rnd.Next(123);  // 0-9A-Za-z对应的ASCII码值最大为122
            while (chRand < 48 || (chRand > 57 && chRand < 65) || (chRand > 90 && chRand < 97))
            {
                chRand = m_rnd.Next(123);
            }
            return ((char)chRand);
        }
        public string getRandomString(int length)
        {
            // A length of 0 returns "", and a negative length makes the StringBuilder constructor
            // throw.
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                strBuilder.Append(getRandomChar());
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// One Random per instance, created once, so successive calls continue the same sequence
        /// rather than reseeding.
        /// </summary>
        private Random m_rnd = new Random();
    }
}
