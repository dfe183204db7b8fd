/*
 * Base for models that carry a nullable deletion flag and an ActionOptions value.
 */
using System ; 
using System . Collections . Generic ; using System . Web ;
namespace Models { public class BaseClass {
	public 	bool ? isDeleted { get ; set ; } 
	 public 	ActionOptions Action { get ; set ; }
}}
