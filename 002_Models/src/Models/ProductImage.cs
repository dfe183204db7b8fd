/*
 * Describes one product image: file names, URLs, position, alternative text, logo and colour
 * links, and per-language Translations, on top of BaseClass.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductImage : BaseClass
	{
		public int? ProductImageID { get; set; }
		public int? ProductID { get; set; }
		/// <summary>
		/// ImageName must be non-empty, not just whitespace, and at most 100 characters.
		/// </summary>
		[Required(AllowEmptyStrings = false)]
		[StringLength(100)]
		public string ImageName { get; set; }
		[StringLength(100)]
		public string LargeImageName { get; set; }
		/// <summary>
		/// Null passes Range, but a Position of 0 fails; valid positions start at 1.
		/// </summary>
		[Range(1, int.MaxValue)]
		public int? Position { get; set; }
		public string ImageAlternativeText { get; set; }
		public string ImageURL { get; set; }
		public string LargeImageURL { get; set; }
		public int? LogoPositionID { get; set; }
		public int? ProductColorID { get; set; }
		public bool? isCustomerImage { get; set; }
        public bool? ShowInProductDetails { get; set; }
       
        public List<Translation> Translations { get; set; }
    }
}
