/*
 * Supplies random integers through IRandom from one process-wide Random, reached through an
 * Instance created on first read; Next returns a value from minValue up to, but not including,
 * maxValue.
 */
using System;
using SELDENOR.Mobile.Core.Interfaces;

namespace SELDENOR.Mobile.Core.Utils
{
    public class SystemRandom : IRandom
    {
        #region Private

        private static readonly Random random = new Random();

        private static SystemRandom instance;
        private SystemRandom()
        {
        }

        #endregion

        public static SystemRandom Instance
        {
            get
            {
                return instance ?? (instance = new SystemRandom());
            }
        }

        public int Next(int minValue, int maxValue)
        {
            return random.Next(minValue, maxValue);
        }
    }
}
