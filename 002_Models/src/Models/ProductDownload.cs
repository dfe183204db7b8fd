/*
 * Attaches a named download URL to one product; its translations sit in a list that starts null.
 */
using System.Collections.Generic;

namespace Models
{
    public class ProductDownload : BaseClass
    {
        public int ProductDownloadID { get; set; }
        public int ProductID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public List<Translation> Translations { get; set; }
    }
}
