/*
 * Turns database rows into related-product models, building each image URL from a configured base
 * address plus supplier and product-number folders.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Models;

namespace DataLayer
{
    class RelatedProducts
    {
        public List<Product_RelatedProduct> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            List<Product_RelatedProduct> products = new List<Product_RelatedProduct>();
            // The setting is read once per call; if it is absent, joining with null leaves just
            // "ProductImages/".
            string filesUrl = ConfigurationManager.AppSettings["FilesURL40"]+ "ProductImages/";
            foreach ( DataRow row in rows )
            {
                // Only Name allows DBNull. The direct casts fail on null ProductID, MinimumOrder
                // or ImageName. Example: SupplierID 5, productIdManual A1 and ImageName p.jpg give
                // an URL ending "ProductImages/5/A1/p.jpg".
                products.Add(
                            new Product_RelatedProduct()
                            {
                                ProductID = (int)row["ProductID"],
                                MinimumOrder = (int)row["MinimumOrder"],
                                ImageName = (string)row["ImageName"],
                                ImageUrl = filesUrl + row["SupplierID"].ToString() + "/" + row["productIdManual"].ToString() + "/" + (string)row["ImageName"],
                                Name = (row["Name"] != DBNull.Value) ? row["Name"].ToString() : null
                            });
            }
            return products;
        }

        
    }
}
