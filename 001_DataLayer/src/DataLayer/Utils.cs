/*
 * Small data-layer helpers that turn blank strings into database nulls and round money amounts up
 * to the next cent.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using Models;
using CommonDLL;

namespace DataLayer
{
    public static class Utils
    {
        public static object EmptyString2DBNull(string value)
        {
            if (value == null || value.Trim() == "") return DBNull.Value;
            else return value.Trim();
        }

        /// <summary>
        /// Digits beyond the fourth decimal are dropped, and then any remainder past the second
        /// decimal rounds up: 12.3401 becomes 12.35, while 12.34009 stays 12.34. Null, zero and
        /// negative amounts come back unchanged.
        /// </summary>
        public static decimal? LinkRound(this decimal? amount)
        {
            if (amount == null || amount <= 0) return amount; // "Zero" or Negative or Null
            var temp4 = Math.Truncate(amount.Value * 10000m) / 10000m;
            var temp2 = Math.Truncate(temp4 * 100m) / 100m;
            if (temp4 > temp2) temp2 = temp2 + 0.01m;
            return temp2;
        }

    }
}
