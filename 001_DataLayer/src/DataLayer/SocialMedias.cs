/*
 * Loads social media entries, filtered by a deleted flag, through a DataAccess helper built once
 * from the base class's connection string. Only the first returned table is converted into
 * CustomerSocialMedia objects.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Models;
using CommonDLL;
namespace DataLayer
{
    public class SocialMedias : BaseClass
    {
        private readonly DataAccess dbaccess = null;

        public SocialMedias()
        {
            dbaccess = new DataAccess(GetConnectionString());
        }

        /// <summary>
        /// Returns an empty list when the procedure yields no tables. Otherwise only the first
        /// table is converted and any later ones are ignored.
        /// </summary>
        public List<CustomerSocialMedia> GetSocialMedias(bool deleted)
        {
            List<CustomerSocialMedia> obj = new List<CustomerSocialMedia>();
            var parameters = new List<SqlParameter>() { new SqlParameter("@Deleted", deleted) };
            DataSet ds = dbaccess.FetchData("GetSocialMedias", parameters);
            if (ds.Tables.Count > 0)
            {
                obj = CommonMethod.ConvertDataTabletoList<CustomerSocialMedia>(ds.Tables[0]);
            }
            return obj;
        }
    }
}
