/*
 * Product_Language stores a product's name in one language. Language describes a language with a
 * name, a two-character code and an image name, all of which are required.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_Language : BaseClass
    {
        public int? ProductID { get; set; }

        /// <summary>
        /// Language ID
        /// </summary>
        [Required]
        public int? LanguageID { get; set; }

        /// <summary>
        /// Product name
        /// </summary>
        public string Name { get; set; }
    }

    public class Language : BaseClass
    {

        public int? LanguageID { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// The StringLength limit accepts codes of up to two characters.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(2)]
        public string Code { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(100)]
        public string ImageName { get; set; }

        public string ImageURL { get; set; }
        public bool? IsDefault { get; set; }
    }
}
