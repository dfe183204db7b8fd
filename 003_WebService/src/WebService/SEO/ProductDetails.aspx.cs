/*
 * Renders a search-engine view of one product. Page_Load takes the product, language and optional
 * customer from the query string and loads the product through GetProductDetails. It then fills
 * the title, the robots and description meta tags, the labels, the main image and the image list.
 * With a customer, GetCustomerSubdomain finds that customer's subdomain, and ordinary visitors are
 * redirected to the product on that storefront. Crawlers, and requests with simulateCrawler=true,
 * stay and get the rendered markup. Both API helpers swallow failures and return null, which
 * leaves the page empty or skips the redirect.
 */
namespace WebService.SEO
{
    using Models;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web;
    using System.Configuration;
    using System.Text.RegularExpressions;
    using System.Web.UI.HtmlControls;

    public partial class ProductDetails : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string languageCode = "en";

            // Only letters, digits, underscore and hyphen are accepted, because the code goes into
            // the API path; anything else falls back to "en".
            if (HttpContext.Current.Request.QueryString["LanguageCode"] != null && Regex.IsMatch(HttpContext.Current.Request.QueryString["LanguageCode"].ToString(), "^[A-Za-z0-9_-]+$"))
            {
                languageCode = HttpContext.Current.Request.QueryString["LanguageCode"].ToString();
            }

            int productID = 0;
            int id;

            // A missing or non-numeric ProductID leaves productID at 0; then nothing below runs
            // and the page renders empty.
            if (HttpContext.Current.Request.QueryString["ProductID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["ProductID"].ToString(), out id))
            {
                productID = id;
            }

            int? customerID = null;
            int custID;
            if (HttpContext.Current.Request.QueryString["CustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["CustomerID"].ToString(), out custID))
            {
                customerID = custID;
            }

            // Case-insensitive, so "True" also enables it; a normal browser then sees the crawler
            // view without being redirected.
            var simulateCrawler = HttpContext.Current.Request.QueryString["simulateCrawler"] != null && HttpContext.Current.Request.QueryString["simulateCrawler"].ToString().ToLower() == "true";

            if (productID > 0)
            {
                Product product = GetProductDetails(productID, languageCode, customerID).Result;

                if (product != null)
                {
                    //Load the Page Title
                    if (!String.IsNullOrWhiteSpace(product.H1Name)) this.Title = product.H1Name;

                    //Load the Product robots meta tag 
                    if (product.isIndexedBySearchEngines.HasValue && product.isIndexedBySearchEngines.Value == false)
                    {
                        // Added only when the product explicitly says false; a null flag adds no
                        // robots tag.
                        HtmlMeta htmlMeta = new HtmlMeta();
                        htmlMeta.Name = "ROBOTS";
                        htmlMeta.Content = "NOINDEX, FOLLOW";

                        phMetaTags.Controls.Add(htmlMeta);
                    }

                    //Load the Product Meta Description
                    if (!string.IsNullOrEmpty(product.MetaDescription))
                    {
                        HtmlMeta htmlMeta = new HtmlMeta();
                        htmlMeta.Name = "DESCRIPTION";
                        // Line breaks are flattened to spaces so the description fits in one meta
                        // attribute.
                        htmlMeta.Content = product.MetaDescription.Replace(Environment.NewLine, " ").Replace("\n", " ").Trim();

                        phMetaTags.Controls.Add(htmlMeta);
                    }

                    //Load the Product Info
                    if (!String.IsNullOrWhiteSpace(product.H1Name)) lblProductName.Text = product.H1Name;
                    // Newlines become <br/> so the description's line breaks appear in the label's
                    // HTML.
                    if (!String.IsNullOrWhiteSpace(product.Description)) lblProductDescription.Text = product.Description.Replace(Environment.NewLine, "<br/>").Replace("\n", "<br/>");
                    if (!String.IsNullOrWhiteSpace(product.ImageURL)) imgProductMainImage.ImageUrl = product.ImageURL;
                    if (!String.IsNullOrWhiteSpace(product.ImageAlternativeText)) imgProductMainImage.AlternateText = product.ImageAlternativeText;
                    if (product.ProductImages != null && product.ProductImages.Count > 0)
                    {
                        dlProductImages.DataSource = product.ProductImages;
                        dlProductImages.DataBind();
                    }


                    //redirect customer storefront
                    if (customerID.HasValue)
                    {
                        string mainDomain = ConfigurationManager.AppSettings["domain"].ToString();
                        string subDomain = GetCustomerSubdomain(customerID.Value).Result;

                        // A null subdomain, from a failed lookup or a customer without a
                        // DomainName, skips the redirect.
                        if (subDomain != null)
                        {
                            string productUrl = "http://" + subDomain + "." + mainDomain + "/productdetail/" + product.ProductID + "/" + product.Name.Replace("/", "").Replace("&", "").Replace("(", "").Replace(")", "") + "?lang=" + languageCode;

                            // Crawlers are not redirected, so they receive this page's meta tags
                            // instead of the storefront.
                            if (!Request.Browser.Crawler && !simulateCrawler)
                            {
                                Response.Redirect(productUrl);
                            }
                        }
                    }
                }
            }
        }

        private async Task<Product> GetProductDetails(int productID, string languageCode, int? customerID)
        {
            Product ret = null;
            var list = new System.Collections.Generic.List<Models.Product>();

            // baseApiUrl is joined to "api/" with no separator, so it must end with a slash.
            // Without a customer the query ends in an empty customerID=, as in
            // api/en/products/42?customerID= for product 42.
            string URL = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + "api/" + languageCode + "/products/" + productID + "?customerID=" + (customerID.HasValue ? customerID.ToString() : "");

            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(URL);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;

                // A non-success status, or any exception such as a malformed URL or invalid JSON,
                // yields null.
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    ret = JsonConvert.DeserializeObject<Product>(data);
                }
                else
                {
                    ret = null;
                }
            }
            catch
            {
            }

            return ret;
        }

        private async Task<string> GetCustomerSubdomain(int customerID)
        {
            string ret = null;

            string URL = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + "api/en/customers/" + customerID;

            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(URL);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;

                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();

                    Customer cust = JsonConvert.DeserializeObject<Customer>(data);

                    // Only DomainName is used; a missing customer or domain returns null, as does
                    // any failure.
                    if (cust != null && cust.DomainName != null)
                    {
                        ret = cust.DomainName;
                    }
                }
            }
            catch
            {
            }

            return ret;
        }
    }
}
