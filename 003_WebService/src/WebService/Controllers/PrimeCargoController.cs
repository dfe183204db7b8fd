/*
 * Two GET endpoints read warehouse spreadsheets from fixed local file paths over OLE DB. Each
 * action opens an ACE OLE DB connection to one workbook, runs a single SELECT against one
 * worksheet and fills a DataSet with the rows; the two actions share no state.
 */
using System.Data;
using System.Data.OleDb;
using System.Net.Http;
using System.Web.Http;

namespace WebService.Controllers
{
    public class PrimeCargoController : ApiController
    {
        [System.Web.Http.HttpGet]
        [System.Web.Http.Route("api/{language_id}/primecargo/getorderstatus")]
        public void GetOrderStatus()
        {
            string excelFilePath = @"C:\Users\warehouse_user\Desktop\OrderStatusDetailed.xlsx";
            // HDR=YES treats the first row as column names, which the bracketed names in the query
            // rely on. IMEX=1 reads mixed-type columns as text. The ACE 12.0 provider has to be
            // installed on the server, or Open throws.
            var xslxConnectionString = $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={excelFilePath};" + "Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';";

            using (OleDbConnection connection = new OleDbConnection(xslxConnectionString))
            {
                connection.Open();

                using (OleDbCommand cmd = new OleDbCommand()
                {
                    Connection = connection,
                    CommandType = CommandType.Text
                })
                {
                    DataSet ds = new DataSet();

                    // The trailing $ tells the provider to read the worksheet named "Salesorder
                    // closed".
                    cmd.CommandText = "SELECT [OrderNumber], [OrderClosed], [PartNumber], [CartonTrackingNumber] FROM [Salesorder closed$]";
                    using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }
            }
        }

        [System.Web.Http.HttpGet]
        [System.Web.Http.Route("api/{language_id}/primecargo/getorderinfo")]
        public void GetOrderInfo()
        {
            // This macro-enabled workbook is opened with the same Excel 12.0 extended properties.
            string excelFilePath = @"C:\Users\warehouse_user\Desktop\LND2017.xlsm";
            var xslxConnectionString = $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={excelFilePath};" + "Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';";

            using (OleDbConnection connection = new OleDbConnection(xslxConnectionString))
            {
                connection.Open();

                using (OleDbCommand cmd = new OleDbCommand()
                {
                    Connection = connection,
                    CommandType = CommandType.Text
                })
                {
                    DataSet ds = new DataSet();

                    // Every column of the Plukinfo worksheet is selected, with column names taken
                    // from its first row.
                    cmd.CommandText = "SELECT * FROM [Plukinfo$]";
                    using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }
            }
        }
    }
}
