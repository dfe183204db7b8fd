/*
 * Builds OrderLogo objects from logo rows, optionally attaching each logo's colors by filtering a
 * second row set on OrderLogoID and passing the matches to OrderLogoColors. Nullable columns
 * become null, and the file name is joined onto the FilesURL40 setting under a UserLogos folder.
 * Description columns are read only when the rows carry them. When a logo has a color count of
 * zero, its price description is cut short before its color wording.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Configuration;

using Models;

namespace DataLayer
{
    public class OrderLogos : BaseClass
    {
        public OrderLogos()
        {
        }

        /// <summary>
        /// Without color rows, OrderLogoColors is left untouched; with them, the whole color set is
        /// scanned once per logo, and a color row with NULL OrderLogoID makes Field&lt;int&gt;
        /// throw.
        /// </summary>
        public List<OrderLogo> ProcessOrderItemDataRows(IEnumerable<DataRow> rowsOrderLogos, IEnumerable<DataRow> rowsOrderLogoColors = null)
        {
            List<OrderLogo> orderLogos = new List<OrderLogo>();
            OrderLogo orderLogo;
            
            foreach (DataRow dr in rowsOrderLogos)
            {
                orderLogo = new OrderLogo
                {
                    OrderLogoID = (int)dr["OrderLogoID"],
                    NumberOfColors = (int)dr["NumberOfColors"],
                    LogoTypeID = (int)dr["LogoTypeID"],
                    LogoPositionID = dr["LogoPositionID"] is DBNull ? (int?)null : (int)dr["LogoPositionID"],
                    LogoMaxAreaID = dr["LogoMaxAreaID"] is DBNull ? (int?)null : (int)dr["LogoMaxAreaID"],
                    FileName = dr["FileName"] != DBNull.Value ? dr["FileName"].ToString() : null,
                    FileURL = dr["FileName"] == DBNull.Value ? null :
                        ConfigurationManager.AppSettings["FilesURL40"] + "/" + "UserLogos" + "/" + (string)dr["FileName"],
                    LogoPositionComment = dr["LogoPositionComment"] != DBNull.Value ? dr["LogoPositionComment"].ToString() : null,
                    Comment = dr["Comment"] != DBNull.Value ? dr["Comment"].ToString() : null,
                    isEmailLogoLater = (bool)dr["isEmailLogoLater"]
                };

                if (rowsOrderLogoColors != null)
                {
                    orderLogo.OrderLogoColors = new OrderLogoColors().ProcessOrderLogoDataRows(rowsOrderLogoColors.Where(x => x.Field<int>("OrderLogoID") == (int)dr["OrderLogoID"]));
                }

                // These columns may be absent from a result set; a missing column throws, and the
                // catch skips every assignment after it, leaving those descriptions at their
                // defaults.
                try
                {
                    orderLogo.LogoTypeName = dr["LogoTypeName"] != DBNull.Value ? dr["LogoTypeName"].ToString() : null;
                    orderLogo.LogoPositionDescription = dr["LogoPositionDescription"] != DBNull.Value ? dr["LogoPositionDescription"].ToString() : null;
                    orderLogo.LogoMaxAreaDescription = dr["LogoMaxAreaDescription"] != DBNull.Value ? dr["LogoMaxAreaDescription"].ToString() : null;
                    orderLogo.PrintPriceDescription = dr["PrintPriceDescription"].ToString();
                }
                catch
                {

                }

                // Only logos with no color count and a non-empty price description are trimmed.
                if ( (orderLogo.NumberOfColors == 0) && (orderLogo.PrintPriceDescription != null ) && (orderLogo.PrintPriceDescription != "")) {

                    if (orderLogo.PrintPriceDescription.Contains("color(s)") || orderLogo.PrintPriceDescription.Contains("farve(r)"))
                    {
                        // The English word is looked up first, so when both words occur its
                        // position is used.
                        int index = orderLogo.PrintPriceDescription.IndexOf("color(s)");
                        if (index == -1) index = orderLogo.PrintPriceDescription.IndexOf("farve(r)");

                        // With 20 characters before the word, index 20 becomes 15 and the first 15
                        // characters are kept; with fewer than five before it, index goes
                        // negative, Substring throws and the catch keeps the full text.
                        index = index - 5;

                        try
                        {
                            orderLogo.PrintPriceDescription = orderLogo.PrintPriceDescription.Substring(0, index);
                        }
                        catch
                        {

                        }
                    }
                }
                
                orderLogos.Add(orderLogo);
            }

            return orderLogos;
        }
    }
}
