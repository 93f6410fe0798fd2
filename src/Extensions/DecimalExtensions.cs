/*
 * Cuts a decimal toward zero at a given number of places: it rounds first, then steps back one
 * unit whenever rounding moved the value away from zero.
 */
using System;

namespace SELDAZO.EpiserverCyberSourceConnector.Core.Extensions
{
    public static class DecimalExtensions
    {
        public static decimal RoundedTruncate(this decimal number, byte decimals)
        {
            var x = Math.Round(number, decimals);

            // For example, 2.346 at 2 places rounds to 2.35, which is above the input, so 2.34 is
            // returned. Likewise -2.346 gives -2.34. A decimals value above 28 makes Math.Round
            // throw.
            if (number > 0 && x > number)
            {
                return x - 1M / (decimal)Math.Pow(10, decimals);
            }

            if (number < 0 && x < number)
            {
                return x + 1M / (decimal)Math.Pow(10, decimals);
            }

            return x;
        }
    }
}
