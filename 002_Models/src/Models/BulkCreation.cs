/*
 * Reports the outcome of a bulk creation with an overall success flag and message, plus a list
 * that pairs user names with error texts.
 */
using System.Collections.Generic;

namespace Models
{
   public class BulkCreation
    {
        public string ErrorMessage { get; set; }

        public bool IsSuccess { get; set; }
        public List<CreationError> creationError{ get; set; }    
    }
   
    public class CreationError
    {
        public string UserName { get; set; }
        public string Error { get; set; }
    }
}
