/*
 * Log entry for a change that records its date, service path, controller and method, object ID,
 * the request as serialized JSON, the acting user and companies, and an action type, plus
 * TotalItemsCount for paged listings.
 */
using System;

namespace Models
{
   public class ObjectChangeHistory : BaseClass
    {
        public DateTime LogDate { get; set; }
        public string SerializedJSONRequest { get; set; }
        public string WSPath { get; set; }
        public string Controller { get; set; }
        public string MethodName { get; set; }
        public string ObjectID { get; set; }
        public string UserName { get; set; }
        public string UsersCompanyName { get; set; }
        public string CustomerName { get; set; }
        public int? UserID { get; set; }
        public string MethodCalled { get; set; }
        public string ActionType { get; set; }
        public int? TotalItemsCount { get; set; }
    }
}
