/*
 * Turns inquiry-file rows into InquiryFile objects. Each FileURL joins the FilesURL40 app setting,
 * the fixed segment "/InquiryFiles/" and the file name.
 */
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.Remoting.Contexts;

namespace DataLayer
{
    public class InquiryFiles : BaseClass
    {
        public InquiryFiles()
        {

        }

        public List<InquiryFile> ProcessInquiryDataRows(IEnumerable<DataRow> rowsInquiryFiles)
        {
            List<InquiryFile> returnList = new List<InquiryFile>();

            InquiryFile objFiles;
            foreach (DataRow r in rowsInquiryFiles)
            {
                objFiles = new InquiryFile
                {
                    InquiryFileID = (int)r["InquiryFileID"],

                    FileName = r["FileName"] != DBNull.Value ? r["FileName"].ToString() : null,

                    FileURL = r["FileName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/InquiryFiles/" + (string)r["FileName"]
                };

                returnList.Add(objFiles);

            }
            return returnList;

        }
    }
}
