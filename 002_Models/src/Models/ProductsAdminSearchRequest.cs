/*
 * Carries the filters for an admin product search: supplier, undersupplier and customer scope,
 * text matches, bool? flags, and options for child and mapped customers.
 */
namespace Models
{
    public class ProductsAdminSearchRequest
    {
        public int? SupplierID { get; set; }
        public int? UndersupplierID { get; set; }
        public int? CustomerID { get; set; }

        //Search filters
        public string ProductIdManual { get; set; }
        /// <summary>
        /// ProductIdManual and ProductIdManualExact are separate strings, so a caller can set
        /// either one or both.
        /// </summary>
        public string ProductIdManualExact { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// Each flag is bool?, so it has three states: true, false or null.
        /// </summary>
        public bool? OnlyDeleted { get; set; }
        public bool? OnlyNotDeleted { get; set; }
        public bool? OnlyWithoutWebshop { get; set; }
        public bool? PendingUpdate { get; set; }
        public bool? OnlyWithoutVisibleDate { get; set; }
        public bool? OnlyWithFutureVisibleDate { get; set; }
        public bool? OnlyWithStockAlarm { get; set; }
        public bool? OnlyProductionProducts { get; set; }
        public bool? InternalstockProducts { get; set; }
        public bool? DontShowDeleted { get; set; }

        //search in subsuppliers
        public string UndersupplierProductID { get; set; }

        public bool? IncludeChildCustomers { get; set; }
        public int? LoggedInCustomerID { get; set; }
        public bool? ShowMappedCustomers { get; set; }

    }

}
