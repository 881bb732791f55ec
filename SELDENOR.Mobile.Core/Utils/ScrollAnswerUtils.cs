/*
 * Packs two answer ids into one uint as hex bytes and unpacks them; a round trip holds when the
 * first id is 0–255 and the second 256–511.
 */
using System;

namespace SELDENOR.Mobile.Core.Utils
{
    public static class ScrollAnswerUtils
    {
        public static uint CreateValue(uint answerId1, uint answerId2)
        {
            string hex1 = answerId1.ToString("X2");
            // E.g. CreateValue(5, 258) joins "02" and "05" into 0x0205 = 517; unpacking 517 gives
            // 5 from the low byte and 2 + 256 = 258 from the high byte.
            return UInt32.Parse((answerId2 - 256).ToString("X2") + hex1, System.Globalization.NumberStyles.HexNumber);
        }

        public static uint GetAnswerId1FromValue(uint value)
        {
            var value16 = value.ToString("X4");
            return uint.Parse(value16.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        }

        public static uint GetAnswerId2FromValue(uint value)
        {
            var value16 = value.ToString("X4");
            return uint.Parse(value16.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) + 256;
        }
    }
}
