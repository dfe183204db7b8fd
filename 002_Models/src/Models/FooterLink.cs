/*
 * Describes a customer's footer link with its URL, description and translations, and inherits the
 * action and deletion flag from BaseClass.
 */
using System.Collections.Generic;

namespace Models
{
    public class FooterLink : BaseClass
    {
        public int? FooterLinkID { get; set; }
        public int? CustomerID { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public List<Translation> Translations { get; set; }

        /// <summary>
        /// Holds a single nested FooterLink of the same type, not a list.
        /// </summary>
        public FooterLink ChildCustomerFooterLinks { get; set; }

        public string CustomerName { get; set; }
        public int? TotalItemsCount { get; set; }
    }
}
