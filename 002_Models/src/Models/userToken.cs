namespace Models
{
    /// <summary>
    /// Class to define client token and old token for save user login token and retrieve time
    /// </summary>
    public class userToken
    {
        public int? UserID { get; set; }
        public int? ParentCustomerID { get; set; }
        public int? ChildCustomerID { get; set; }
        public string ClientToken { get; set; }
        public string OldToken { get; set; }
        /// <summary>
        /// A string, so callers must parse it in the format its writer used.
        /// </summary>
        public string TokenGeneratedTime { get; set; }
    }
}
