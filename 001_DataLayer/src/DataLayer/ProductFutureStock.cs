/*
 * Turns future-stock data rows into Product_FutureStock objects, and takes each name either from
 * the row itself or from a matching translation row. With no translation rows passed, the name
 * comes from the FutureStockName column. Otherwise it is looked up by FutureStockID, language code
 * and the FutureStockName property, and admin callers also get every translation for that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Models;

namespace DataLayer
{
	class ProductFutureStock
	{
		public List<Product_FutureStock> ProcessProductDataRows(IEnumerable<DataRow> rows, IEnumerable<DataRow> rowsTranslations, string languageCode, bool admin = false)
		{
			List<Product_FutureStock> productFutureStock = new List<Product_FutureStock>();
			Product_FutureStock pfs;

			foreach (DataRow dr in rows)
			{
				pfs = new Product_FutureStock()
				{
					FutureStockID = (int)dr["FutureStockID"],
					ProductID = (int)dr["ProductID"],
					Value = (dr["Value"] != DBNull.Value) ? (int?)dr["Value"] : null,
					Date = (dr["Date"] != DBNull.Value) ? (DateTime?)dr["Date"] : null,
				};

				if (rowsTranslations == null)
				{
					pfs.Name = (dr["FutureStockName"] != DBNull.Value) ? dr["FutureStockName"].ToString() : null;
				}
				else
				{
					if (admin)
					{
						pfs.Translations = new Translations().ProcessDataRows(rowsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["FutureStockID"]));
					}

					// An empty translation set leaves Name null instead of falling back to the
					// FutureStockName column. If several rows match, the first one supplies the
					// name.
					if (rowsTranslations.Any())
					{
						DataRow foundRow = rowsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["FutureStockID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "FutureStockName").FirstOrDefault();
						if (foundRow != null)
						{
							pfs.Name = foundRow["PropertyValue"].ToString();
						}
					}
				}

				productFutureStock.Add(pfs);
			}
			return productFutureStock;
		}
	}
}
