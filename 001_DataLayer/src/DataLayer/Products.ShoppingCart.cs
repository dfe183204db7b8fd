/*
 * Loads product data for the shopping cart and for a single-product view from SQL Server stored
 * procedures, then turns the returned rows into Product model objects. getProductsForShoppingCart
 * sends the wanted product and production-line IDs as table-valued parameters. It fills a DataSet
 * whose result sets are renamed by table mappings and hands that DataSet to
 * ProcessDataSetForShoppingCart, and to ProductionLines.ProcessDataSet when production lines were
 * asked for. ProcessDataSetForShoppingCart builds each Product from a Products row, filters the
 * related tables by ProductID, picks its own or its parent's price tables and narrows print prices
 * to fixed logos. getProduct runs a different procedure and returns the first built product or
 * null. Both fetch methods open their own connection and close it in finally.
 */
using CommonDLL;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    public partial class Products : BaseClass
    {
        /// <summary>
        /// Set once in the constructor from GetConnectionString; the fetch methods below get their
        /// connections from OpenConnection rather than through this object.
        /// </summary>
        private readonly DataAccess dbaccess = null;

        public Products()
        {
            this.dbaccess = new DataAccess(GetConnectionString());
        }

		/// <summary>
		/// Fetches cart data in one stored-procedure call and returns products plus production
		/// lines. A null ID list leaves its table parameter out, while an empty list sends an empty
		/// table. A null userID leaves the UserID parameter out. Exceptions reach the caller only
		/// after the connection is closed.
		/// </summary>
		public ProductsAndProductionLines getProductsForShoppingCart(string languageCode, int currencyID, int customerID, int? userID, List<int> ProductIDs, List<int> ProductionLineIDs, bool includeVAT)
		{
			// Both lists start as null, but they are replaced on every successful run, so a
			// returned object never carries a null ProductionLines.
			var ProductsAndProductionLines = new ProductsAndProductionLines
			{
				Products = null,
				ProductionLines = null
			};

			var ds = new DataSet();
			SqlConnection cnn = OpenConnection();

			try
			{
				SqlCommand cmd = cnn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[GetProductsForShoppingCart]";
				// The timeout is 120 seconds, which allows for the many result sets this procedure
				// returns.
				cmd.CommandTimeout = 120;
				cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
				cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
				cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
				if (userID != null)
					cmd.Parameters.Add(new SqlParameter("UserID", userID));

				// Each ID list becomes a one-column DataTable. Columns.Add with only a name
				// creates a string column, so the IDs are held as text in the table sent to the
				// server.
				if (ProductIDs != null) {
					DataTable pTable = new DataTable("Products");
					pTable.Columns.Add("ProductID");
					foreach (var ProductID in ProductIDs) {
						pTable.Rows.Add(ProductID);
					}
					SqlParameter param = cmd.Parameters.AddWithValue("ProductIDs", pTable);
					// Structured marks the parameter as table-valued; without it the DataTable
					// could not be passed as a table type.
					param.SqlDbType = SqlDbType.Structured;
				}

				if (ProductionLineIDs != null) {
					DataTable pTable = new DataTable("ProductionLines");
					pTable.Columns.Add("ProductionLineID");
					foreach (var ProductionLineID in ProductionLineIDs) {
						pTable.Rows.Add(ProductionLineID);
					}
					SqlParameter param = cmd.Parameters.AddWithValue("ProductionLineIDs", pTable);
					param.SqlDbType = SqlDbType.Structured;
				}

				SqlDataAdapter da = new SqlDataAdapter();
				da.SelectCommand = cmd;
				// Result sets are mapped by position: "Table" is the first SELECT, "Table1" the
				// second and so on. The procedure's SELECT order must therefore match this list,
				// or rows land under the wrong names that ProcessDataSetForShoppingCart looks up.
				da.TableMappings.Add("Table", "Products");
				da.TableMappings.Add("Table1", "ProductPrices");
				da.TableMappings.Add("Table2", "ParentProductPrices");
				da.TableMappings.Add("Table3", "ProductPrintPrices");
				da.TableMappings.Add("Table4", "ParentProductPrintPrices");
				da.TableMappings.Add("Table5", "ProductPrintPricesTranslations");
				da.TableMappings.Add("Table6", "ParentProductPrintPricesTranslations");
				da.TableMappings.Add("Table7", "CustomerProductFixedLogos");
				da.TableMappings.Add("Table8", "ProductCustomers");
				da.TableMappings.Add("Table9", "ProductAdditionalCosts");
				da.TableMappings.Add("Table10", "ProductAdditionalCostsPrices");
				da.TableMappings.Add("Table11", "ProductAdditionalCostOptions");
				da.TableMappings.Add("Table12", "ProductAdditionalCostOptionsPrices");
				da.TableMappings.Add("Table13", "ProductGovernmentalCosts");
                da.TableMappings.Add("Table14", "ProductionLines");
                da.TableMappings.Add("Table15", "ProductionLinePrices");
                da.TableMappings.Add("Table16", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table17", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table18", "ProductionLineAdditionalCosts");
                da.TableMappings.Add("Table19", "ProductionLineAdditionalCostsPrices");
                da.TableMappings.Add("Table20", "ProductionLineAdditionalCostOptions");
                da.TableMappings.Add("Table21", "ProductionLineAdditionalCostOptionsPrices");
                // Fill puts every result set into ds under its mapped name, using the connection
                // that was already opened above.
                da.Fill(ds);

				ProductsAndProductionLines.Products = ProcessDataSetForShoppingCart(ds, languageCode, includeVAT);
                // An empty list is the default, so production lines are built only when at least
                // one production-line ID was passed. For example, null or a list with zero items
                // both give an empty list.
                ProductsAndProductionLines.ProductionLines = new List<ProductionLine>();
                if (ProductionLineIDs != null && ProductionLineIDs.Count > 0) {
                    ProductsAndProductionLines.ProductionLines = new ProductionLines().ProcessDataSet(ds, false, includeVAT);
                }
			}
			catch (Exception ex)
			{
				// Any failure from parameter building, Fill or row processing is passed on to the
				// caller; no partial result is returned.
				throw ex;
			}
			finally
			{
				// Runs on both success and failure, so the connection opened above is always
				// handed back to CloseConnection.
				CloseConnection(cnn);
			}
			return ProductsAndProductionLines;
		}

		/// <summary>
		/// Builds one Product for each row of the "Products" table. All related data comes from
		/// other tables in the same DataSet, filtered with Select("ProductID = n"), so the DataSet
		/// must contain every table name used below, even if some are empty.
		/// </summary>
		public List<Product> ProcessDataSetForShoppingCart(DataSet ds, string languageCode, bool includeVAT)
		{
			var Products = new List<Product>();

			foreach (DataRow row in ds.Tables["Products"].Rows)
			{
				// Kept separately because the parent branch below filters translations by this
				// product's own ID while prices are filtered by ParentProductID.
				int productID = (int)row["ProductID"];
				// Nullable columns are checked for DBNull and mapped to null. Columns cast
				// directly, such as ProductID and the bool flags, must hold a value or the cast
				// throws. VATPercentage falls back to 0 when it is DBNull.
				var Product = new Product()
				{
					ProductID = (int)row["ProductID"],
					SupplierID = (int?)row["SupplierID"],
					ProductGroupID = row["ProductGroupID"] == DBNull.Value ? null : (int?)row["ProductGroupID"],
					ProductBatchID = row["ProductBatchID"] == DBNull.Value ? null : (int?)row["ProductBatchID"],
					ProductIdManual = row["ProductIdManual"].ToString(),
					ParentProductID = row["ParentProductID"] == DBNull.Value ? null : (int?)row["ParentProductID"],
					StockParentProductID = row["StockParentProductID"] == DBNull.Value ? null : (int?)row["StockParentProductID"],
					CurrencyCode = row["CurrencyCode"].ToString(),
					CurrencySymbol = row["CurrencySymbol"].ToString(),
					ParentCurrencyID = row["ParentCurrencyID"] == DBNull.Value ? null : (int?)row["ParentCurrencyID"],
					ParentCurrencyCode = row["ParentCurrencyCode"] == DBNull.Value ? null : (string)row["ParentCurrencyCode"].ToString(),
                    
					PiecesPerUnit = row["PiecesPerUnit"] == DBNull.Value ? null : (int?)row["PiecesPerUnit"],
					UnitWeight = row["UnitWeight"] == DBNull.Value ? null : (double?)row["UnitWeight"],
					UnitHeight = row["UnitHeight"] == DBNull.Value ? null : (double?)row["UnitHeight"],
					UnitWidth = row["UnitWidth"] == DBNull.Value ? null : (double?)row["UnitWidth"],
					UnitDepth = row["UnitDepth"] == DBNull.Value ? null : (double?)row["UnitDepth"],
					UnitsPerCarton = row["UnitsPerCarton"] == DBNull.Value ? null : (int?)row["UnitsPerCarton"],
					CartonWeight = row["CartonWeight"] == DBNull.Value ? null : (double?)row["CartonWeight"],
					CartonHeight = row["CartonHeight"] == DBNull.Value ? null : (double?)row["CartonHeight"],
					CartonWidth = row["CartonWidth"] == DBNull.Value ? null : (double?)row["CartonWidth"],
					CartonDepth = row["CartonDepth"] == DBNull.Value ? null : (double?)row["CartonDepth"],
					UnitsOnPallet = row["UnitsOnPallet"] == DBNull.Value ? null : (int?)row["UnitsOnPallet"],
					IsProductUnitPalette = (bool)row["IsProductUnitPalette"],
					SampleWithoutLogoPrice = row["SampleWithoutLogoPrice"] == DBNull.Value ? null : (decimal?)row["SampleWithoutLogoPrice"],
					SampleWithLogoPrice = row["SampleWithLogoPrice"] == DBNull.Value ? null : (decimal?)row["SampleWithLogoPrice"],
					isInternalStockProduct = (bool)row["isInternalStockProduct"],
					
					Name = row["ProductName"].ToString(),
					ProductUnitName = row["ProductUnitName"].ToString(),
					isTransportationFree = (bool)row["isTransportationFree"],
					DisableTransportationCostCalculation = (bool)row["DisableTransportationCostCalculation"],
					isTransportationHandlingCostFree = (bool)row["isTransportationHandlingCostFree"],
					ParentCustomerID = row["ParentCustomerID"] == DBNull.Value ? null : (int?)row["ParentCustomerID"],
					
					TransportationOriginAddress = row["TransportationOriginAddress"] == DBNull.Value ? null : row["TransportationOriginAddress"].ToString(),
					TransportationOriginCity = row["TransportationOriginCity"] == DBNull.Value ? null : row["TransportationOriginCity"].ToString(),
					TransportationOriginPostalCode = row["TransportationOriginPostalCode"] == DBNull.Value ? null : row["TransportationOriginPostalCode"].ToString(),
					SupplierUndersupplierCountry = row["SupplierUndersupplierCountry"] == DBNull.Value ? null : row["SupplierUndersupplierCountry"].ToString(),
					TransportationOriginCountryCode = row["TransportationOriginCountryCode"].ToString(),
					TransportationOriginPhoneNumber = row["TransportationOriginPhoneNumber"] == DBNull.Value ? null : row["TransportationOriginPhoneNumber"].ToString(),
					TransportationOriginContactPerson = row["TransportationOriginContactPerson"] == DBNull.Value ? null : row["TransportationOriginContactPerson"].ToString(),
					TransportationOriginCompanyName = row["TransportationOriginCompanyName"] == DBNull.Value ? null : row["TransportationOriginCompanyName"].ToString(),
					isVolumeItem = (bool)row["isVolumeItem"],
					FixedUnits = (bool)row["FixedUnits"],
					VATPercentageToInclude = row["VATPercentage"] != DBNull.Value ? (double?)row["VATPercentage"] : (double?)0,
					
					WarehouseID = row["WarehouseID"] == DBNull.Value ? null : (int?)row["WarehouseID"],
					WarehouseAddress = row["WarehouseAddress"] == DBNull.Value ? null : row["WarehouseAddress"].ToString(),
					WarehouseCity = row["WarehouseCity"] == DBNull.Value ? null : row["WarehouseCity"].ToString(),
					WarehousePostalCode = row["WarehousePostalCode"] == DBNull.Value ? null : row["WarehousePostalCode"].ToString(),
					WarehouseCountry = row["WarehouseCountry"] == DBNull.Value ? null : row["WarehouseCountry"].ToString(),
					WarehousePhoneNumber = row["WarehousePhoneNumber"] == DBNull.Value ? null : row["WarehousePhoneNumber"].ToString(),
					WarehouseContactPerson = row["WarehouseContactPerson"] == DBNull.Value ? null : row["WarehouseContactPerson"].ToString(),
					WarehouseCompanyName = row["WarehouseCompanyName"] == DBNull.Value ? null : row["WarehouseCompanyName"].ToString(),
					
					HandlingPricePerOrderItem = (row["HandlingPricePerOrderItem"] == DBNull.Value ? null : (decimal?)row["HandlingPricePerOrderItem"]),
					MinimumHandlingPricePerSuborder = (row["MinimumHandlingPricePerSuborder"] == DBNull.Value ? null : (decimal?)row["MinimumHandlingPricePerSuborder"]),

					ProductCustomers = new Customers().ProcessProductDataRows(ds.Tables["ProductCustomers"].Select(String.Format("ProductID = {0}", (int)row["ProductID"]))),
				};
				// When VAT is excluded the percentage is forced to 0, so every cost and price
				// builder below receives 0. For example, a stored 25 becomes 0 and prices are
				// built without VAT.
				if (includeVAT == false)
					Product.VATPercentageToInclude = 0;
				// VATPercentageToInclude is never null at this point, being the row value or 0, so
				// the double cast cannot fail. Costs, options and their prices are all matched on
				// this product's ID.
				Product.ProductAdditionalCosts = new ProductAdditionalCosts().ProcessProductDataRows(ds.Tables["ProductAdditionalCosts"].Select(String.Format("ProductID = {0}", (int)row["ProductID"])), ds.Tables["ProductAdditionalCostOptions"].Select(String.Format("ProductID = {0}", (int)row["ProductID"])), ds.Tables["ProductAdditionalCostsPrices"].Select(String.Format("ProductID = {0}", (int)row["ProductID"])), ds.Tables["ProductAdditionalCostOptionsPrices"].Select(String.Format("ProductID = {0}", (int)row["ProductID"])), false, (double)Product.VATPercentageToInclude);
				Product.ProductGovernmentalCosts = new ProductGovernmentalCosts().ProcessProductDataRows(ds.Tables["ProductGovernmentalCosts"].Select(String.Format("ProductID = {0}", (int)row["ProductID"])), false, (double)Product.VATPercentageToInclude);

				// A product with no parent uses its own print prices. A child product reads from
				// the parent print-price table, but still filtered by its own ProductID.
				DataRow[] PrintPrices = null;
				if (Product.ParentProductID == null)
				{
					PrintPrices = ds.Tables["ProductPrintPrices"].Select(String.Format("ProductID = {0}", (int)row["ProductID"]));
				}
				else
				{
					PrintPrices = ds.Tables["ParentProductPrintPrices"].Select(String.Format("ProductID = {0}", (int)row["ProductID"]));
				}
				
				// When the customer has fixed logos for this product, the print prices are cut
				// down to the rows matching any of those logos.
				var CustomerFixedLogos = ds.Tables["CustomerProductFixedLogos"].Select(String.Format("ProductID = {0}", (int)row["ProductID"]));
				if (CustomerFixedLogos.Any())
				{
					var dr_list = new List<DataRow>();

					foreach (var drFL in CustomerFixedLogos)
					{
						// A row matches when logo type, number of colors, logo position and
						// maximum area all agree. The nullable compares treat two nulls as equal,
						// so a print price with no position matches a fixed logo with no position.
						var Query = PrintPrices
							.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID"))
						.ToList();

						if (Query != null)
							dr_list.AddRange(Query);
					}


					// If no print price matches any fixed logo, the product ends up with no print
					// prices at all. A row that matches two fixed-logo rows appears twice.
					PrintPrices = dr_list.ToArray();
					foreach (var x in PrintPrices)
					{
						// SetField writes into the DataSet row itself, so the flag is also visible
						// to anything else reading the same table afterwards.
						x.SetField("isFixedLogo", true);
					}

				}
				else
				{
					// Without customer fixed logos, a row already flagged isFixedLogo in the data
					// still restricts the choice. The first flagged row decides which combination
					// is kept.
					DataRow PrintPriceWithFixedLogo = PrintPrices.Where(x => x.Field<bool>("isFixedLogo")).FirstOrDefault();

					if (PrintPriceWithFixedLogo != null)
					{
						// Keeps only the rows whose logo type, color count, position and area
						// equal those of the flagged row, including that row itself.
						PrintPrices = PrintPrices
							.Where(x => x.Field<int>("LogoTypeID") == PrintPriceWithFixedLogo.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == PrintPriceWithFixedLogo.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == PrintPriceWithFixedLogo.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == PrintPriceWithFixedLogo.Field<int?>("LogoMaxAreaID"))
						.ToArray();

					}
				}

				// Prices follow the same own-versus-parent split as print prices. For a child
				// product, prices are looked up by ParentProductID and translations by the child's
				// productID. The PrintPrices chosen and filtered above are passed in either way.
				if (Product.ParentProductID == null)
				{
					Product.ProductPrices = new ProductPrices().ProcessProductDataRows(ds.Tables["ProductPrices"].Select(String.Format("ProductID = {0}", (int)row["ProductID"])), PrintPrices, ds.Tables["ProductPrintPricesTranslations"].Select(String.Format("ProductID = {0}", (int)row["ProductID"])), null, null, null, languageCode, false, false, (double)Product.VATPercentageToInclude);
				}
				else
				{
					Product.ProductPrices = new ProductPrices().ProcessProductDataRows(ds.Tables["ParentProductPrices"].Select(String.Format("ProductID = {0}", (int)row["ParentProductID"])), PrintPrices, ds.Tables["ParentProductPrintPricesTranslations"].Select(String.Format("ProductID = {0}", productID)), null, null, null, languageCode, false, false, (double)Product.VATPercentageToInclude);
				}
				// Products come out in the order of the rows in the "Products" table.
				Products.Add(Product);

			}

			return Products;
		}

		/// <summary>
		/// Loads one product by ID through the GetProducts procedure and returns the first product
		/// built, or null when none comes back. Optional filters are sent only when they have a
		/// value.
		/// </summary>
		public Product getProduct(int productID, bool admin, string languageCode, bool translations, bool deleted, bool invisible, int? currencyID, int? customerID, string DeliveryCountry = null, bool filterBatchProducts = false, bool shoppingCartItem = false, bool isWebshop = false, int? userID = null, bool? orderByName = null, bool salesPrices = false, int? LoggedInCustomerID = null, bool dontCorrectIncomingStocksDate = false)
		{
			Product Product;

			var ds = new DataSet();
			SqlConnection cnn = OpenConnection();

			try
			{
				SqlCommand cmd = cnn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[GetProducts]";
				cmd.Parameters.Add(new SqlParameter("ProductID", productID));
				// Boolean flags are sent as 1 or 0 integers.
				cmd.Parameters.Add(new SqlParameter("Admin", admin ? 1 : 0));
				cmd.Parameters.Add(new SqlParameter("Deleted", deleted ? 1 : 0));
				cmd.Parameters.Add(new SqlParameter("Invisible", invisible ? 1 : 0));
				// The value "all" means no LanguageCode parameter is sent at all.
				if (languageCode != "all")
					cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
				if (currencyID != null)
					cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
				if (customerID != null)
					cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
				if (userID != null)
					cmd.Parameters.Add(new SqlParameter("UserID", userID));
				cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", filterBatchProducts ? 1 : 0));
				cmd.Parameters.Add(new SqlParameter("IsWebshop", isWebshop ? 1 : 0));
				if (orderByName != null)
					cmd.Parameters.Add(new SqlParameter("OrderByName", (bool)orderByName));
				cmd.Parameters.Add(new SqlParameter("SalesPrices", salesPrices ? 1 : 0));
				if (LoggedInCustomerID != null)
					cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", (int)LoggedInCustomerID));

				SqlDataAdapter da = new SqlDataAdapter();
				da.SelectCommand = cmd;
				// Forty result sets are mapped by position, so the procedure's SELECT order must
				// match this list for ProcessDataSet to find its tables.
				da.TableMappings.Add("Table", "Products");
				da.TableMappings.Add("Table1", "ProductPrices");
				da.TableMappings.Add("Table2", "ProductPrintPrices");
				da.TableMappings.Add("Table3", "ProductPrintPricesTranslations");
				da.TableMappings.Add("Table4", "ProductPriceSupplierProfits");
				da.TableMappings.Add("Table5", "ProductPriceEvraFenCommissions");
				da.TableMappings.Add("Table6", "ProductPriceCustomerFees");
				da.TableMappings.Add("Table7", "ProductImages");
				da.TableMappings.Add("Table8", "ProductImagesTranslations");
				da.TableMappings.Add("Table9", "CustomerProductImages");
				da.TableMappings.Add("Table10", "CustomerProductImagesTranslations");
				da.TableMappings.Add("Table11", "ProductSizes");
				da.TableMappings.Add("Table12", "ProductColors");
				da.TableMappings.Add("Table13", "ProductProperties");
				da.TableMappings.Add("Table14", "ProductOptions");
				da.TableMappings.Add("Table15", "ProductCustomers");
				da.TableMappings.Add("Table16", "ProductCategories");
				da.TableMappings.Add("Table17", "ProductAdditionalCosts");
				da.TableMappings.Add("Table18", "ProductAdditionalCostsPrices");
				da.TableMappings.Add("Table19", "ProductAdditionalCostOptions");
				da.TableMappings.Add("Table20", "ProductAdditionalCostOptionsPrices");
				da.TableMappings.Add("Table21", "ProductGovernmentalCosts");
				da.TableMappings.Add("Table22", "ProductLogoPositions");
				da.TableMappings.Add("Table23", "ProductLogoMaxAreas");
				da.TableMappings.Add("Table24", "ProductLogoTypes");
				da.TableMappings.Add("Table25", "Translations");
				da.TableMappings.Add("Table26", "CustomerTranslations");
				da.TableMappings.Add("Table27", "ProductFutureStocks");
				da.TableMappings.Add("Table28", "ProductFutureStocksTranslations");
				da.TableMappings.Add("Table29", "CustomerProductFixedLogos");
				da.TableMappings.Add("Table30", "ProductRoles");
				da.TableMappings.Add("Table31", "ProductTags");
				da.TableMappings.Add("Table32", "ProductDownloads");
				da.TableMappings.Add("Table33", "ProductDownloadsTranslations");
				da.TableMappings.Add("Table34", "ProductBatchColors");
				da.TableMappings.Add("Table35", "ProductBatchColorsFutureStocks");
				da.TableMappings.Add("Table36", "AvailableSizes");
				da.TableMappings.Add("Table37", "ProductBatchSizes");
				da.TableMappings.Add("Table38", "ProductBatchSizesFutureStocks");
				da.TableMappings.Add("Table39", "ProductBatchImages");
				da.Fill(ds);

				// An admin call always processes every language with translations, whatever
				// languageCode and translations were passed. For example, admin true with "en" and
				// false still gives "all" and true.
				List<Product> Products = ProcessDataSet(ds, admin ? "all" : languageCode, admin ? true : translations, admin, customerID, shoppingCartItem, DeliveryCountry, salesPrices, dontCorrectIncomingStocksDate);
				// An empty result, such as for a deleted or hidden product when those flags are
				// off, gives null rather than an exception.
				if (Products.Count > 0)
					Product = Products.First();
				else
					Product = null;

			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				CloseConnection(cnn);
			}
			return Product;
		}
    }
}
