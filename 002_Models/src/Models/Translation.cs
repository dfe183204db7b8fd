/*
 * Stores one translated property value for an object, keyed by language, object type and property
 * name.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Translation: BaseClass
	{
		public int? TranslationID { get; set; }
		public int? LanguageID { get; set; }
		[StringLength(2)]
		public string LanguageCode { get; set; }
		public int? ObjectID { get; set; }
		[StringLength(50)]
		public string ObjectType { get; set; }
		/// <summary>
		/// PropertyName must be non-empty and at most 50 characters; PropertyValue has no length
		/// limit.
		/// </summary>
		[Required(AllowEmptyStrings = false)]
		[StringLength(50)]
		public string PropertyName { get; set; }
		public string PropertyValue { get; set; }
	}
}
