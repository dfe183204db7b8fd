/*
 * Describes a billboard ad with its image, target URL, creator as a supplier or customer ID,
 * approval, position and language, and it may list product roles. It inherits the deletion flag
 * and action from BaseClass.
 */
using System . Collections . Generic ; using System . Web ;
using System.ComponentModel.DataAnnotations;
namespace Models { public class BillboardAd : BaseClass {
	public 	int ? BillboardAdID { get ; set ; }
	/// <summary>
	/// Validation fails when the image name is null, empty or longer than 100 characters.
	/// </summary>
	[Required(AllowEmptyStrings = false)]
	[StringLength(100)]
	public 	string ImageName { get ; set ; } 
	 public 	string ImageURL { get ; set ; } 
	 public 	int ? CreatedBySupplierID { get ; set ; } 
	 public 	int ? CreatedByCustomerID { get ; set ; }
	 [Required]
	  public 	bool ? VisibleOnEvraFen { get ; set ; } 
	 public 	string AdURL { get ; set ; }
	 public 	bool ? isApproved { get ; set ; }
	 public 	int ? Position { get ; set ; }
	 public 	int ? LanguageID { get ; set ; }
	 public 	string LanguageCode { get ; set ; }
	 public 	int ? TotalItemsCount { get ; set ; }
	public List<BillboardAd_ProductRole> ProductRoles { get; set; }
}}
