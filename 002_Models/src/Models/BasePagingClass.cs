/*
 * Generic page wrapper in which ItemsCollection holds one page of T, described by PageIndex and
 * PageSize, while TotalItemsCount gives the size of the full set. Optional extras travel with the
 * page: an unread email count, one home page category with its product previews, four per-status
 * counts and a total across all statuses.
 */
using System . Collections . Generic ; using System . Web ;
namespace Models { public class BasePagingClass < T > {
	public 	int ? TotalItemsCount { get ; set ; } 
	 public 	int PageIndex { get ; set ; } 
	 public 	int PageSize { get ; set ; } 
	 public 	int ? NumberOfUnreadEmails { get ; set ; } 
	 public 	int ? HomePageCategoryID { get ; set ; }
	 public 	string HomePageCategoryName { get ; set ; }
	 public 	int ? HomePageCategoryProductsCount { get ; set ; }
	 public 	List < ProductPreview > HomePageCategoryProducts { get ; set ; }
	 public 	int ? TotalItemsCountAllStatuses { get ; set ; }
	 public 	int ? Status1Count { get ; set ; }
	 public 	int ? Status2Count { get ; set ; }
	 public 	int ? Status3Count { get ; set ; }
	 public 	int ? Status4Count { get ; set ; }
	 public 	List < T > ItemsCollection { get ; set ; }
}}
