/*
 * Turns product image rows into ProductImage models, building image URLs from the FilesURL40 app
 * setting, a supplier ID and a manual product ID. ProcessProductDataRows serves one product: it
 * takes both IDs as arguments and can attach translations and an alternative text for one
 * language. ProcessProductDataRowsForBatchProduct reads both IDs from each row and takes the
 * alternative text from the row itself. Both create one model per row, in input order.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace DataLayer
{
    public class ProductImages:BaseClass
    {
        public ProductImages()
        {

        }
        /// <summary>
        /// ProductImageID, ProductID and ShowInProductDetails are cast directly, so a DBNull in
        /// them throws, while nullable columns become null. When translations is true the
        /// translation rows must be non-null, because they are filtered per image.
        /// </summary>
        public List<ProductImage> ProcessProductDataRows(IEnumerable<DataRow> rowsProductImages, IEnumerable<DataRow> rowsProductImagesTranslations, string languageCode, bool translations, int supplierID, string productIdManual)
        {
            List<ProductImage> listProductImages = new List<ProductImage>();
            foreach (DataRow dr in rowsProductImages)
            {
                ProductImage productImage = new ProductImage();
                productImage.ProductImageID = (int)dr["ProductImageID"];
                productImage.ProductID = (int)dr["ProductID"];
                productImage.ImageName = dr["ImageName"] != DBNull.Value ? dr["ImageName"].ToString() : null;
                // For supplierID 7, productIdManual A12 and ImageName x.jpg the URL is the
                // FilesURL40 setting followed by ProductImages/7/A12/x.jpg. A null ImageName gives
                // a null URL, not a bare folder path.
                productImage.ImageURL = dr["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + supplierID.ToString() + "/" + productIdManual + "/" + (string)dr["ImageName"];
                productImage.LargeImageName = dr["LargeImageName"] != DBNull.Value ? dr["LargeImageName"].ToString() : null;
                productImage.LargeImageURL = dr["LargeImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + supplierID.ToString() + "/" + productIdManual + "/" + (string)dr["LargeImageName"];
                productImage.Position = dr["Position"] != DBNull.Value ? (int?)dr["Position"] : null;
                productImage.LogoPositionID = dr["LogoPositionID"] != DBNull.Value ? (int?)dr["LogoPositionID"] : null;
                productImage.ProductColorID = dr["ProductColorID"] != DBNull.Value ? (int?)dr["ProductColorID"] : null;
                productImage.ShowInProductDetails = (bool)dr["ShowInProductDetails"];
                
                ProductImage pi = productImage;
                try
                {
                    // A missing column, a DBNull or a non-int value throws and is swallowed, which
                    // leaves the default; only the value 1 counts as true.
                    pi.isCustomerImage = ((int)dr["isCustomerImage"] == 1);
                }
                catch { }
                if (translations)
                {
                    pi.Translations = ((new Translations()).ProcessDataRows(rowsProductImagesTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductImageID"])));
                }

                // Translation rows win whenever any exist, even if none belong to this image. The
                // row's own ImageAlternativeText column is used only when the translation set is
                // null or empty.
                if (rowsProductImagesTranslations != null && rowsProductImagesTranslations.Any())
                {
                    try
                    {
                        // Takes the first row matching this image, languageCode and
                        // ImageAlternativeText. With no match FirstOrDefault yields null and the
                        // text stays null; cast errors are swallowed.
                        productImage.ImageAlternativeText = rowsProductImagesTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductImageID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "ImageAlternativeText").FirstOrDefault()?["PropertyValue"].ToString();
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        // A DBNull converts to an empty string, not null; a missing column throws
                        // and is swallowed, leaving null.
                        productImage.ImageAlternativeText = dr["ImageAlternativeText"]?.ToString();
                    }
                    catch { }
                }


                listProductImages.Add(pi);
            }

            return listProductImages;
        }

        /// <summary>
        /// Supplier ID and ProductIdManual come from each row, so one call can cover images of many
        /// products; no translations are read.
        /// </summary>
        public List<ProductImage> ProcessProductDataRowsForBatchProduct(IEnumerable<DataRow> rowsProductImages)
        {
            List<ProductImage> listProductImages = new List<ProductImage>();
            foreach (DataRow dr in rowsProductImages)
            {
                ProductImage productImage = new ProductImage();
                productImage.ProductImageID = (int)dr["ProductImageID"];
                productImage.ProductID = (int)dr["ProductID"];
                productImage.ImageName = dr["ImageName"] != DBNull.Value ? dr["ImageName"].ToString() : null;
                productImage.ImageURL = dr["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"]?.ToString() + "/" + (string)dr["ImageName"];
                productImage.LargeImageName = dr["LargeImageName"] != DBNull.Value ? dr["LargeImageName"].ToString() : null;
                productImage.LargeImageURL = dr["LargeImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"]?.ToString() + "/" + (string)dr["LargeImageName"];
                productImage.Position = dr["Position"] != DBNull.Value ? (int?)dr["Position"] : null;
                productImage.LogoPositionID = dr["LogoPositionID"] != DBNull.Value ? (int?)dr["LogoPositionID"] : null;
                productImage.ProductColorID = dr["ProductColorID"] != DBNull.Value ? (int?)dr["ProductColorID"] : null;
                // Read without a guard, so this column must exist; a DBNull gives an empty string.
                productImage.ImageAlternativeText = dr["ImageAlternativeText"].ToString();
                productImage.ShowInProductDetails = (bool)dr["ShowInProductDetails"];

                ProductImage pi = productImage;
                try
                {
                    pi.isCustomerImage = ((int)dr["isCustomerImage"] == 1);
                }
                catch { }
                listProductImages.Add(pi);
            }

            return listProductImages;
        }
    }
}
