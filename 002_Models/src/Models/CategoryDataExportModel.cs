/*
 * Bundles exported category data as two lists of the same CategoryExport shape, one general and
 * one per customer, together with their translations. Each CategoryExport carries an ID, an
 * optional parent and customer, and a string supplier category ID.
 */
using System.Collections.Generic;

namespace Models
{
    public class CategoryDataExportModel
    {
        public List<CategoryExport> Categories { get; set; }
        public List<CategoryExport> CustomerCategories { get; set; }
        public List<TranslationExportModel> CategoriesTranslations { get; set; }
    }
    public class CategoryExport
    {
        public int CategoryID { get; set; }
        public int? ParentID { get; set; }
        public int? CustomerID { get; set; }
        public string SupplierCategoryID { get; set; }
    }
}
