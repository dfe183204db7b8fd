/*
 * Maps file rows of an order design to OrderDesignFile objects and builds each file's download URL
 * from the configured base address.
 */
namespace DataLayer
{
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.SqlClient;

    public class OrderDesignFiles : BaseClass
    {
        public List<OrderDesignFile> ProcessOrderDesignDataRows(IEnumerable<System.Data.DataRow> rowsOrderDesignFiles)
        {

             List<OrderDesignFile> list = new List<OrderDesignFile>();

            foreach (System.Data.DataRow row in rowsOrderDesignFiles)
            {
                OrderDesignFile orderDesignFile = new OrderDesignFile
                {
                    OrderDesignFileID = (int)row["OrderDesignFileID"],
                    FileName = row["FileName"] == DBNull.Value ? null : row["FileName"].ToString(),
                    FileURL = row["FileName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/OrderDesignFiles/" + (string)row["FileName"]
                };
                list.Add(orderDesignFile);
            }
            return list;
        }

    }
}
