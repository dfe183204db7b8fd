/*
 * Pairs a list of BasicProduct rows with a list of customer translations; both lists start null.
 */
using System.Collections.Generic;

namespace Models
{
    public class CustomerProductInfo
    {
        public List<BasicProduct> BasicProductInfo { get; set; }
        public List<Translation> CustomerTranslations { get; set; }
    }
}
