/*
 * Holds an admin account's login, contact, store and address data, plus an image name and a user
 * GUID string, and inherits the deletion flag and action from BaseClass. Only Password and Email
 * carry [Required], so model validation rejects a null or empty value for those two fields alone.
 */
using System . Collections . Generic ; using System . Web ;
using System.ComponentModel.DataAnnotations;
namespace Models { public class AdminUser : BaseClass {
	public 	int AdminUserID { get ; set ; } 
	[ Required ] public 	string Password { get ; set ; } 
	 public 	string Name { get ; set ; } 
	 public 	string JobPosition { get ; set ; } 
	 public 	string EmployeeID { get ; set ; } 
	 public 	string PhoneNumber { get ; set ; } 
	 [ Required ] public 	string Email { get ; set ; } 
	 public 	string VAT { get ; set ; } 
	 public 	string StoreName { get ; set ; } 
	 public 	string Address { get ; set ; } 
	 public 	string City { get ; set ; } 
	 public 	string PostalCode { get ; set ; }
	 public string Country { get ; set ; }
	 public string ImageName { get; set; }
	 public string UserGuid { get; set; }
}}
