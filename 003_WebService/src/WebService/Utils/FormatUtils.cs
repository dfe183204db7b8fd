/*
 * Static helpers for rounding prices, decoding a few percent-escaped letters and checking email
 * strings.
 */
using System;
using System.Net.Mail;
using System.Web;

namespace WebService.Utils
{
    /// <summary>
    /// Class to format any value
    /// </summary>
    public class FormatUtils
    {
        public static decimal? RoundPriceTo2Digit(decimal? price)
        {
            // A null price throws at .Value. Decimal.Round sends halves to the even digit: 2.345
            // becomes 2.34, 2.355 becomes 2.36.
            var decPrice = price.Value;
            decimal? decVal = Decimal.Round(decPrice, 2);
            return decVal;
        }

        public static string strRoundPriceTo2Digit(decimal? price)
        {
            var decPrice = price.Value;
            decimal? decVal = Decimal.Round(decPrice, 2);
            // Uses the current culture's decimal separator.
            string str = String.Format("{0:0.00}", decVal);
            return str;
        }

        public static decimal? LinkRound(decimal? amount)
        {
            decimal d4 = 0, d2 = 0;
            if (amount == null || amount <= 0) return amount;
            // Rounds up to the next cent, ignoring digits past the fourth decimal: 1.2301 gives
            // 1.24, 1.23009 gives 1.23. Null, zero and negative amounts return unchanged.
            d4 = Math.Truncate((decimal)amount * 10000) / 10000;
            d2 = Math.Truncate(d4 * 100) / 100;
            if (d4 > d2)
            {
                d2 += .01m;
            }
            return d2;
        }

        public static String decodeDanishCharacters(String term)
        {
            term = term.Replace("%E6", "æ");
            term = term.Replace("%F8", "ø");
            term = term.Replace("%E5", "å");
            term = term.Replace("%C6", "Æ");
            term = term.Replace("%D8", "Ø");
            term = term.Replace("%C5", "Å");
            return term;
        }

        public static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                // Comparing Address rejects input that parses only with a display name in angle
                // brackets.
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
