/*
 * Turns product certificate rows and their translation rows into ProductCertificate objects,
 * matching translations to each certificate by ObjectID. Each file URL is built from the
 * FilesURL40 app setting, a fixed "/ProductCertificates/" segment and the file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Configuration;
using Models;
using System.Data;

namespace DataLayer
{
    public class ProductCertificates : BaseClass
    {
        public ProductCertificates()
        {

        }

        /// <summary>
        /// languageCode is compared exactly, with no "all" handling, when picking the
        /// ProductCertificateTitle. A DBNull FileName leaves both FileName and FileURL null.
        /// </summary>
        public List<ProductCertificate> ProcessProductDataRows(IEnumerable<DataRow> rowsProductCertificates, IEnumerable<DataRow> rowsProductCertificatesTranslations, string languageCode, bool translations)
        {
            List<ProductCertificate> productCertificates = new List<ProductCertificate>();
            ProductCertificate productCertificate;
            foreach (DataRow dr in rowsProductCertificates)
            {
                productCertificate = new ProductCertificate()
                {
                    ProductCertificateID = (int)dr["ProductCertificateID"],
                    FileName = (dr["FileName"] != DBNull.Value ? dr["FileName"].ToString() : null),
                    FileURL = (dr["FileName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/ProductCertificates/" + (string)dr["FileName"] : null),
                };

                if (translations)
                {
                    // Translations are filtered by this certificate's ID, so every language
                    // returned for it is attached.
                    productCertificate.Translations = new Translations().ProcessDataRows(rowsProductCertificatesTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductCertificateID"]));
                }

                if (rowsProductCertificatesTranslations.Any())
                {
                    try
                    {
                        // First throws when no row matches. The empty catch then leaves Title
                        // unset, and the certificate is still added.
                        productCertificate.Title = rowsProductCertificatesTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductCertificateID"]
                            && x.Field<string>("LanguageCode") == languageCode
                            && x.Field<string>("PropertyName") == "ProductCertificateTitle").First()["PropertyValue"].ToString();
                    }
                    catch { }
                }

                productCertificates.Add(productCertificate);
            }

            return productCertificates;
        }
    }
}
