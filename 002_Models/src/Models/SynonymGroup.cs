/*
 * Describes a named group of synonym strings in one language, with a ProductNames list, an
 * optional customer, an IsEditable flag and an optional TotalItemsCount.
 */
using System.Collections.Generic;

namespace Models
{
    public class SynonymGroup : BaseClass
    {
        public int SynonymGroupID { get; set; }
        public string Name { get; set; }
        public int? CustomerID { get; set; }
        public bool? IsEditable { get; set; }
        public int LanguageID { get; set; }
        public string LanguageCode { get; set; }
        public string LanguageName { get; set; }
        public List<string> Synonyms { get; set; }
        public List<string> ProductNames { get; set; }
        public int? TotalItemsCount { get; set; }
    }
}
