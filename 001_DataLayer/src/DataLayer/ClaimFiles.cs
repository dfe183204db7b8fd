/*
 * Converts claim file data rows into ClaimFile objects, each carrying its ID, file name and a URL
 * built from the FilesURL40 app setting.
 */
using System;
using Models;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace DataLayer
{
    public class ClaimFiles : BaseClass
    {
        public ClaimFiles()
        {
        }
        /// <summary>
        /// ClaimFileID must be a non-null int or the cast throws; a null FileName leaves FileName
        /// and FileURL null.
        /// </summary>
        public List<ClaimFile> ProcessClaimDataRows(IEnumerable<DataRow> rowsInquiryFiles)
        {
            List<ClaimFile> lstloan = new List<ClaimFile>();
            ClaimFile LoanDetail;
            foreach (DataRow dr in rowsInquiryFiles)
            {
                // A setting "base" and name "a.pdf" give "base/InquiryFiles/a.pdf".
                LoanDetail = new ClaimFile()
                {
                    ClaimFileID = (int)dr["ClaimFileID"],
                    FileName = dr["FileName"] != DBNull.Value ? (string)dr["FileName"].ToString() : null,
                    FileURL = dr["FileName"] != DBNull.Value ? $"{ConfigurationManager.AppSettings["FilesURL40"]}/InquiryFiles/{(string)dr["FileName"]}": null
                };
                lstloan.Add(LoanDetail);
            }
            return lstloan;
        }
    }
}
