/*
 * Exposes HTTP endpoints that list customers a page at a time and build search-engine sitemap XML
 * for one customer's products. GetCustomers reads its filters from the query string and hands them
 * to the customer data layer. getProductsXml fetches products through GetProducts, writes a urlset
 * file and a sitemap index file that points at it into a per-customer folder, and returns a short
 * status text. The remaining endpoints return either the raw product list or sample XML built in
 * memory, and write no files.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System.Xml;
using System.Xml.Linq;
using WebService.Utils;

namespace WebService.Controllers
{
    /// <summary>
    /// Typed on Customer because the paging result of GetCustomers is
    /// BasePagingClass&lt;Customer&gt;.
    /// </summary>
    public class SitemapController : BaseController<Customer>
    {
        private CategoriesController cc = new CategoriesController();

        [HttpGet]
        [Route("api/{language_id}/sitemap/customers")]
        public BasePagingClass<Customer> GetCustomers()
        {
            // language_id is read from the route values as a string, so it is null when the route
            // carries none.
            var language_id = Request.GetRouteData().Values["language_id"] as String;
            // Each boolean flag is true only when its query value equals "true" in any letter
            // case; absent, "1" or "yes" all give false.
            bool includeDeleted = (HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true");
            bool includeTrans = (HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true");
            // Stays null when ParentCustomerID is missing or not an integer, e.g. "abc", so the
            // data layer gets no parent filter.
            int? ParentCustomerID = null;
            int tempid;
            if (HttpContext.Current.Request.QueryString["ParentCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["ParentCustomerID"].ToString(), out tempid))
            {
                ParentCustomerID = tempid;
            }
            bool returnParentCustomer = (HttpContext.Current.Request.QueryString["returnParentCustomer"] != null && HttpContext.Current.Request.QueryString["returnParentCustomer"].ToString().ToLower() == "true");
            // Same rule as ParentCustomerID: a missing or non-numeric CustomerID leaves it null.
            int? CustomerID = null;
            int tempid1;
            if (HttpContext.Current.Request.QueryString["CustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["CustomerID"].ToString(), out tempid1))
            {
                CustomerID = tempid1;
            }

            string entity = "Customers";
            // ApplyPaging supplies the PageSize and PageIndex passed to the data layer, and the
            // object it returns becomes the response envelope.
            BasePagingClass<Customer> b = ApplyPaging(entity, null, null);

            List<Customer> data = new DataLayer.Customers().getCustomers(b.PageSize, b.PageIndex, language_id, includeDeleted, includeTrans, ParentCustomerID, CustomerID, returnParentCustomer, null);
            // An empty result must return here, because the total below is read from data[0] and
            // would throw on an empty list.
            if (data.Count == 0)
            {
                b.TotalItemsCount = 0;
                b.ItemsCollection = data;
                return b;
            }
            // The overall total is taken from the first returned row only; a null count there
            // becomes 0.
            b.TotalItemsCount = (data[0].TotalItemsCount.HasValue ? data[0].TotalItemsCount.Value : 0);
            b.ItemsCollection = data;
            return b;
        }

        [HttpPost]
        [Route("api/{language_id}/sitemap/products")]
        public HttpResponseMessage getProductsXml(SitemapRequestParams reqParams)
        {
            List<Product> products = new List<Product>();
            try
            {
                // GetFileName keeps only the part after the last directory separator, so a code
                // such as "../en" yields "en", fails the comparison and throws. The exception is
                // caught below and its message returned. This keeps the code from adding folders
                // to the file paths built from it.
                if (reqParams.LanguageCode != System.IO.Path.GetFileName(reqParams.LanguageCode))
                {
                    throw new ArgumentException("Invalid language code.");
                }
                string folderName = "SitemapFiles";
                // The configured path is concatenated with no separator, so it must end in one.
                // For customer 42 the folder is "<FilesPhysicalPath40>SitemapFiles/42", and
                // BrowseLocation is the matching public URL.
                string SaveLocation = ConfigurationManager.AppSettings["FilesPhysicalPath40"] +
                                      folderName + "/" + reqParams.customerID.ToString();

                string BrowseLocation = ConfigurationManager.AppSettings["FilesURL40"] +
                                        folderName + "/" + reqParams.customerID.ToString();
                var mainDomain = ConfigurationManager.AppSettings["domain"].ToString();
                var ProductDetailsSEOPagePath = ConfigurationManager.AppSettings["ProductDetailsSEOPagePath"].ToString();

                // CreateDirectory also makes any missing parent folders, so only the first request
                // for a customer creates the folder.
                if (!System.IO.Directory.Exists(SaveLocation))
                {
                    System.IO.Directory.CreateDirectory(SaveLocation);
                }

                products = GetProducts(reqParams);

                // The image namespace is declared once on urlset with the "image" prefix, so every
                // product's image element is written as image:image.
                XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
                XNamespace imgNs = "http://www.google.com/schemas/sitemap-image/1.1";

                XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", ""),
                    new XElement(ns + "urlset",
                        new XAttribute(XNamespace.Xmlns + "image", imgNs),
                        from product in products
                        select new XElement(ns + "url",
                            new XElement(ns + "loc", (mainDomain.ToLower() == "shopplatform.example" ? "https" : "http") + "://" + product.subDomain + "." + mainDomain + ProductDetailsSEOPagePath + "?LanguageCode=" + reqParams.LanguageCode + "&ProductID=" + product.ProductID + "&CustomerID=" + reqParams.customerID),
                            new XElement(imgNs + "image", new XElement(imgNs + "loc", product.ImageURL)),
                            new XElement(ns + "lastmod", string.Format("{0:yyyy-MM-dd}", DateTime.Now)),
                            new XElement(ns + "changefreq", "weekly"),
                            new XElement(ns + "priority", "0.5"))));

                // Writes Customer_42_sitemap_en.xml for customer 42 and code "en"; an earlier file
                // of that name is replaced.
                doc.Save(SaveLocation + "/Customer_" + reqParams.customerID + "_sitemap_" + reqParams.LanguageCode + ".xml");

                // The index holds a single entry, the public URL of the file just saved. Its
                // children are created with no namespace and are moved into the sitemap namespace
                // by the loop below.
                XDocument siteMaps = new XDocument(new XDeclaration("1.0", "UTF-8", ""),
                                new XElement(ns + "sitemapindex",
                                        new XElement("sitemap",
                                            new XElement("loc", BrowseLocation + "/" + "Customer_" + reqParams.customerID + "_sitemap_" + reqParams.LanguageCode + ".xml"),
                                            new XElement("lastmod", DateTime.Now.ToString("yyyy-MM-dd")))
                    ));

                // move the child elements into the parent's namespace so no empty xmlns attributes are written
                foreach (var e in siteMaps.Root.Descendants()
                    .Where(n => n.Name.NamespaceName == ""))
                {
                    e.Attributes("xmlns").Remove();
                    // Descendants yields elements in document order, so a parent is renamed before
                    // its children are visited, and each child takes the namespace its parent has
                    // just received.
                    e.Name = e.Parent.Name.Namespace + e.Name.LocalName;
                }
                //save site indexes
                siteMaps.Save(SaveLocation + "/Customer_" + reqParams.customerID + "_sitemapindex_" + reqParams.LanguageCode + ".xml");
            }
            catch (Exception e)
            {
                // Any failure, from the language check, configuration, the data layer or file
                // writing, ends here. The caller gets the exception message as the body, without
                // the success text.
                var custom_resp = new HttpResponseMessage();
                custom_resp.Content = new StringContent(e.Message, Encoding.UTF8, "application/xml");
                return custom_resp;
            }
            var response = new HttpResponseMessage();
            // The body reports how many products were written, read from the list GetProducts
            // returned.
            response.Content = new StringContent("Sitemap files created successfully. Number of products: " + products.Count + ".", Encoding.UTF8, "application/xml");
            return response;

        }

        private List<Product> GetProducts(SitemapRequestParams reqParams)
        {
            // FromDate may be null; the date filtering is left to the data layer.
            var data = new DataLayer.Products().getProductsForSitemap(reqParams.customerID, reqParams.LanguageCode, reqParams.FromDate);
            return data;
        }

        /// <summary>
        /// Builds an index with one sitemap entry per string in list, stamped with today's date. It
        /// uses the same namespace move as getProductsXml. It saves the file as
        /// location\Customer_&lt;custID&gt;_siteindex_&lt;languageCode&gt;.xml, joining the parts
        /// with a backslash.
        /// </summary>
        private void SaveSiteIndex(List<String> list, string location, string customerName, int custID, string languageCode)
        {
            XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";

            XDocument siteMaps = new XDocument(new XDeclaration("1.0", "UTF-8", ""),
                new XElement(ns + "sitemapindex",
                        from map in list
                        select new XElement("sitemap",
                            new XElement("loc", map.ToString()),
                            new XElement("lastmod", DateTime.Now.ToString("yyyy-MM-dd")))
                ));

            // move the child elements into the parent's namespace so no empty xmlns attributes are written
            foreach (var e in siteMaps.Root.Descendants()
                .Where(n => n.Name.NamespaceName == ""))
            {
                e.Attributes("xmlns").Remove();
                e.Name = e.Parent.Name.Namespace + e.Name.LocalName;
            }
            //save site indexes
            siteMaps.Save(location + "\\Customer_" + custID + "_siteindex_" + languageCode + ".xml");
        }

        /// <summary>
        /// Returns the same product list that getProductsXml turns into a sitemap, without creating
        /// folders or files.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/sitemap/productstest")]
        public List<Product> GetProductsTest(SitemapRequestParams reqParams)
        {
            return GetProducts(reqParams);
        }

        /// <summary>
        /// Builds a fixed example: five identical url entries, each with three image entries, using
        /// XmlDocument with no namespaces.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/sitemap/sampleXml")]
        public HttpResponseMessage SampleXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");

            XmlElement urlSet = xmlDoc.CreateElement("urlset");
            xmlDoc.AppendChild(urlSet);

            for (int j = 0; j < 5; j++)
            {
                XmlElement urlNode = xmlDoc.CreateElement("url");

                XmlElement locNode = xmlDoc.CreateElement("loc");
                XmlText locText = xmlDoc.CreateTextNode("https://demo.shopplatform.example/product/21229/RFID%2015.6%22%20Computer%20Backpack");
                locNode.AppendChild(locText);
                urlNode.AppendChild(locNode);

                XmlElement lastModNode = xmlDoc.CreateElement("lastmod");
                XmlText lastModText = xmlDoc.CreateTextNode(DateTime.Now.ToString("yyyy-MM-dd"));
                lastModNode.AppendChild(lastModText);
                urlNode.AppendChild(lastModNode);

                XmlElement changeFreqNode = xmlDoc.CreateElement("changefreq");
                XmlText changeFreqText = xmlDoc.CreateTextNode("monthly");
                changeFreqNode.AppendChild(changeFreqText);
                urlNode.AppendChild(changeFreqNode);

                string priority = "1";
                XmlElement priorityNode = xmlDoc.CreateElement("priority");
                XmlText priorityText = xmlDoc.CreateTextNode(priority);
                priorityNode.AppendChild(priorityText);
                urlNode.AppendChild(priorityNode);

                string pName = "Product Name";

                //image nodes
                for (int i = 0; i < 3; i++)
                {
                    // These image children are created with "image:" in their names, so they are
                    // written with that prefix. Their parent is plain "image" and is renamed in
                    // the text afterwards.
                    XmlElement imageNode = xmlDoc.CreateElement("image");

                    XmlElement imageLocNode = xmlDoc.CreateElement("image:loc");
                    XmlText imageLocText = xmlDoc.CreateTextNode("https://files2.shopplatform.example/ProductImages/15/15-26236260/262362.jpg");
                    imageLocNode.AppendChild(imageLocText);
                    imageNode.AppendChild(imageLocNode);

                    XmlElement imageTitleNode = xmlDoc.CreateElement("image:title");
                    XmlText imageTitleText = xmlDoc.CreateTextNode(pName);
                    imageTitleNode.AppendChild(imageTitleText);
                    imageNode.AppendChild(imageTitleNode);

                    XmlElement imageCaptionNode = xmlDoc.CreateElement("image:caption");
                    XmlText imageCaptionText = xmlDoc.CreateTextNode(pName);
                    imageCaptionNode.AppendChild(imageCaptionText);
                    imageNode.AppendChild(imageCaptionNode);

                    urlNode.AppendChild(imageNode);
                }


                urlSet.AppendChild(urlNode);

            }

            // Namespaces are added by editing the serialized text. urlset gets the sitemap xmlns,
            // and every "<image>" and "</image>" tag becomes image:image. The edits match only
            // while the image element is written with no attributes.
            string a = "http://www.sitemaps.org/schemas/sitemap/0.9";
            string b = xmlDoc.OuterXml;
            b = b.Replace("<urlset", "<urlset xmlns=\"" + a + "\"");
            b = b.Replace("<image>", "<image:image>");
            b = b.Replace("</image>", "</image:image>");

            var custom_resp = new HttpResponseMessage();
            custom_resp.Content = new StringContent(b, Encoding.UTF8, "application/xml");
            return custom_resp;
        }

        [HttpGet]
        [Route("api/{language_id}/sitemap/sampleXD")]
        public HttpResponseMessage SampleXDoc()
        {
            // Two hard-coded products share the same two ProductImage objects, so each url gets
            // two identical image entries.
            List<Product> products = new List<Product>();
            Product p1 = new Product { Name = "p1", ImageURL = "https://files2.shopplatform.example/ProductImages/15/15-26236260/262362.jpg" };
            ProductImage i1 = new ProductImage { ImageName = p1.Name, ImageURL = "https://files2.shopplatform.example/ProductImages/15/15-26236260/262362.jpg" };
            ProductImage i2 = new ProductImage { ImageName = p1.Name, ImageURL = "https://files2.shopplatform.example/ProductImages/15/15-26236260/262362.jpg" };
            p1.ProductImages = new List<ProductImage> { i1, i2 };
            products.Add(p1);

            Product p2 = new Product { Name = "p2", ImageURL = "https://files2.shopplatform.example/ProductImages/15/15-26236260/262362.jpg" };
            products.Add(p2);
            p2.ProductImages = new List<ProductImage> { i1, i2 };


            // One date string is computed once and reused for every entry, so all entries carry
            // the same lastmod.
            string LAST_MODIFY = string.Format("{0:yyyy-MM-dd}", DateTime.Now);
            string TOP_PRIORITY = "0.5"; // Order of importance
            XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
            XNamespace xmlns = "http://www.w3.org/2001/XMLSchema-instance";
            XNamespace image = "http://somewhere.com";


            // Unlike getProductsXml, the image namespace is declared on each image element rather
            // than on urlset, and the root carries an xsi:schemaLocation. The loc value here is
            // the product's image URL.
            XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", "no"),
                new XElement(ns + "urlset",
                    new XAttribute(XNamespace.Xmlns + "xsi", xmlns),
                    new XAttribute(xmlns + "schemaLocation", "http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd"),
                    from prod in products
                    select new XElement(ns + "url",
                        new XElement(ns + "loc", prod.ImageURL),
                        new XElement(ns + "lastmod", LAST_MODIFY),
                        new XElement(ns + "changefreq", "weekly"),
                        new XElement(ns + "priority", TOP_PRIORITY),
                        from img in prod.ProductImages
                        select new XElement(image + "image",
                            new XAttribute(XNamespace.Xmlns + "image", image),
                           new XElement(image + "loc", img.ImageURL),
                           new XElement(image + "title", prod.Name),
                           new XElement(image + "caption", prod.Name)
                            )
                        )
                    ));

            var custom_resp = new HttpResponseMessage();
            custom_resp.Content = new StringContent(doc.ToString(), Encoding.UTF8, "application/xml");
            return custom_resp;
        }

        /// <summary>
        /// Bound from the POST body of the sitemap endpoints. customerID and LanguageCode name the
        /// output folder and files and the data query, and FromDate is optional.
        /// </summary>
        public class SitemapRequestParams
        {
            public int customerID { get; set; }
            public DateTime? FromDate { get; set; }
            public string LanguageCode { get; set; }
        }
    }
}
