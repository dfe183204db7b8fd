/*
 * Converts logo color rows into OrderLogoColor objects, one per row in input order;
 * OrderLogoColorID must be a non-null int, while a NULL Color becomes an empty string because
 * DBNull.ToString returns empty.
 */
using System.Collections.Generic;
using System.Data;

using Models;

namespace DataLayer
{
    public class OrderLogoColors : BaseClass
    {
        public OrderLogoColors()
        {
        }

        public List<OrderLogoColor> ProcessOrderLogoDataRows(IEnumerable<DataRow> rowsOrderLogoColors)
        {
            List<OrderLogoColor> orderLogoColors = new List<OrderLogoColor>();
            OrderLogoColor orderLogoColor;

            foreach (DataRow dr in rowsOrderLogoColors)
            {
                orderLogoColor = new OrderLogoColor
                {
                    OrderLogoColorID = (int)dr["OrderLogoColorID"],
                    Color = dr["Color"].ToString(),
                };

                orderLogoColors.Add(orderLogoColor);
            }

            return orderLogoColors;
        }
    }
}
