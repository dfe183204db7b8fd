/*
 * Builds the Open Graph and Twitter meta tags that social networks read when a product link is
 * shared. Page_Load parses product, customer, image, language, subdomain, network and order values
 * from the query string and fetches the product through GetProductDetails. It picks share text and
 * an image, gets a copy resized for the target network through GetProductNewImage, and adds every
 * tag to the metaTags placeholder. The order value switches between product text and fixed text
 * inviting others to join the sharer's order. Image sizes and the main domain are read from
 * appSettings when the page object is created.
 */
using Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Configuration;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WebService.SocialSharing
{
    public partial class SharingPage : System.Web.UI.Page
    {
        /// <summary>
        /// Read at page construction, so a missing or non-numeric setting makes int.Parse throw
        /// before Page_Load runs. linkedin uses its own size pair; any other network uses
        /// socialWidth and socialHeight.
        /// </summary>
        private int socialWidth = int.Parse(ConfigurationManager.AppSettings["socialWidth"].ToString());
        private int socialHeight = int.Parse(ConfigurationManager.AppSettings["socialHeight"].ToString());
        private int linkedInWidth = int.Parse(ConfigurationManager.AppSettings["linkedInWidth"].ToString());
        private int linkedInHeight = int.Parse(ConfigurationManager.AppSettings["linkedInHeight"].ToString());
        private string mainDomain = ConfigurationManager.AppSettings["domain"].ToString();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                int productID = 0;

                // Numeric query values use int.Parse, so a present but non-numeric productID,
                // CustomerID, ImageID or order throws; absent ones keep their defaults.
                if (HttpContext.Current.Request.QueryString["productID"] != null)
                {
                    productID = int.Parse(HttpContext.Current.Request.QueryString["productID"].ToString());
                }

                int? customerID = null;
                if (HttpContext.Current.Request.QueryString["CustomerID"] != null)
                {
                    customerID = int.Parse(HttpContext.Current.Request.QueryString["CustomerID"].ToString());
                }

                int imageID = 0;
                if (HttpContext.Current.Request.QueryString["ImageID"] != null)
                {
                    imageID = int.Parse(HttpContext.Current.Request.QueryString["ImageID"].ToString());
                }

                string language = "en";
                if (HttpContext.Current.Request.QueryString["language"] != null)
                {
                    // Not checked here; GetProductDetails returns null for a code with characters
                    // other than letters, digits or hyphen, and the page then gets no tags.
                    language = HttpContext.Current.Request.QueryString["language"].ToString();
                }

                string subDomain = null;
                if (HttpContext.Current.Request.QueryString["subDomain"] != null)
                {
                    // Escaped before it goes into the URLs below, so "a/b" is inserted as "a%2Fb"
                    // rather than adding a path segment.
                    subDomain = Uri.EscapeDataString(HttpContext.Current.Request.QueryString["subDomain"].ToString());
                }

                string social = null;
                if (HttpContext.Current.Request.QueryString["social"] != null)
                {
                    social = HttpContext.Current.Request.QueryString["social"].ToString();
                }

                int order = 0;
                if (HttpContext.Current.Request.QueryString["order"] != null)
                {
                    order = int.Parse(HttpContext.Current.Request.QueryString["order"].ToString());
                }

                string title = string.Empty;
                string description = string.Empty;
                string titleGO = string.Empty;
                string descriptionGO = string.Empty;

                if (productID > 0)
                {
                    Product productDetail = GetProductDetails(productID, language, customerID).Result;

                    if (productDetail != null)
                    {
                        // order 1 switches to the fixed invitation text, while the tag branch
                        // below is chosen by testing order == 0.
                        if (order == 1)
                        {
                            // Only the exact code "en" gets English; any other language gets the
                            // Danish wording. titleGO and descriptionGO split the same message
                            // differently, a short title with the rest moved into the description,
                            // for the default Open Graph branch.
                            if (language == "en")
                            {
                                title = "I have bought this product. Go and join my order so that we both can get lower price.";
                                description = "If you join my order, we will both get price based on the total quantity ordered. You will get your own logo on the product.";
                                titleGO = "I have bought this product.";
                                descriptionGO = "Go and join my order so that we both can get lower price. If you join my order, we will both get price based on the total quantity ordered. You will get your own logo on the product.";

                            }
                            else
                            {
                                title = "Jeg har købt dette produkt. Tilslut dig min ordre, så vi begge kan få en lavere pris.";
                                description = "Hvis du tilslutter dig min ordre, får vi begge prisen baseret på den samlede bestilte mængde. Du får dit eget logo på produktet.";
                                titleGO = "Jeg har købt dette produkt.";
                                descriptionGO = "Tilslut dig min ordre, så vi begge kan få en lavere pris. Hvis du tilslutter dig min ordre, får vi begge prisen baseret på den samlede bestilte mængde. Du får dit eget logo på produktet.";

                            }
                        }
                        else
                        {
                            // A null Description throws here; newlines are flattened to spaces.
                            title = productDetail.Description.Replace(Environment.NewLine, " ").Replace("\n", " ").Trim();

                            // When the description starts with the product name, the name is cut
                            // off, then a following dot, with trimming only in that case: name
                            // "Mug" and description "Mug. White cup" give "White cup", but "Mug
                            // white cup" gives " white cup".
                            if (title.IndexOf(productDetail.Name) == 0)
                            {
                                title = title.Substring(productDetail.Name.Length);
                                if (title.IndexOf(".") == 0)
                                {
                                    title = title.Substring(1);
                                    title = title.Trim();
                                }
                            }
                        }

                        // The resized copy is named from ProductIdManual; A12 gives "A12.jpg".
                        string newProductName = productDetail.ProductIdManual + ".jpg";

                        bool isCustomerImage = false;
                        if (productDetail.ProductImages != null && productDetail.ProductImages.Count > 0)
                        {
                            // With no ImageID, the first image and its customer-image flag are
                            // used. With an ImageID, the flag comes from the matching image; if
                            // none matches, the flag stays false but the given ID is still sent
                            // for resizing. A product without images leaves imageID as given,
                            // possibly 0.
                            if (imageID == 0)
                            {
                                imageID = productDetail.ProductImages[0].ProductImageID.Value;
                                if (productDetail.ProductImages[0].isCustomerImage.HasValue) isCustomerImage = productDetail.ProductImages[0].isCustomerImage.Value;
                            }
                            else
                            {
                                ProductImage imagefind = productDetail.ProductImages.FirstOrDefault(x => x.ProductImageID == imageID);
                                if (imagefind != null && imagefind.isCustomerImage.HasValue)
                                {
                                    isCustomerImage = imagefind.isCustomerImage.Value;
                                }
                            }
                        }

                        string image = string.Empty;
                        int Pheight = 0;
                        int Pwidth = 0;
                        // Only the exact value "linkedin" picks the LinkedIn size; twitter, any
                        // other value or none use the general social size.
                        if (social == "linkedin")
                        {
                            Pwidth = linkedInWidth;
                            Pheight = linkedInHeight;
                        }
                        else
                        {
                            Pwidth = socialWidth;
                            Pheight = socialHeight;
                        }

                        ResizeImageResponse resizedImage;
                        // Blocks on the resize call. On failure GetProductNewImage returns an
                        // empty response object rather than null, so image then takes that
                        // object's ImageURL.
                        resizedImage = GetProductNewImage(imageID, newProductName, Pwidth, Pheight, isCustomerImage).Result;

                        if (resizedImage != null)
                        {
                            image = resizedImage.ImageURL;
                        }

                        // og:type and fb:app_id are added for every network.
                        HtmlMeta type = new HtmlMeta();
                        type.Attributes.Add("property", "og:type");
                        type.Content = "Website";
                        metaTags.Controls.Add(type);

                        HtmlMeta appID = new HtmlMeta();
                        appID.Attributes.Add("property", "fb:app_id");
                        appID.Content = "YOUR_FACEBOOK_APP_ID";
                        metaTags.Controls.Add(appID);

                        if (order == 0)
                        {
                            if (social == "linkedin")
                            {
                                // LinkedIn gets a single og:title that joins name and text, e.g.
                                // "Mug. White cup", and no og:description.
                                HtmlMeta linkedInTitle = new HtmlMeta();
                                linkedInTitle.Attributes.Add("property", "og:title");
                                linkedInTitle.Content = productDetail.Name + ". " + title;
                                metaTags.Controls.Add(linkedInTitle);
                            }
                            else if (social == "twitter")
                            {
                                // Twitter card tags use a name attribute instead of property.
                                HtmlMeta telte = new HtmlMeta();
                                telte.Attributes.Add("name", "twitter:title");
                                telte.Content = productDetail.Name;
                                metaTags.Controls.Add(telte);

                                HtmlMeta telIt = new HtmlMeta();
                                telIt.Attributes.Add("name", "twitter:description");
                                telIt.Content = title;
                                metaTags.Controls.Add(telIt);

                            }
                            else
                            {
                                // Any other social value, including none, gets og:title and
                                // og:description.
                                HtmlMeta factName = new HtmlMeta();
                                factName.Attributes.Add("property", "og:title");
                                factName.Content = productDetail.Name;
                                metaTags.Controls.Add(factName);

                                HtmlMeta ogD = new HtmlMeta();
                                ogD.Attributes.Add("property", "og:description");
                                ogD.Content = title;
                                metaTags.Controls.Add(ogD);
                            }
                        }
                        else
                        {
                            if (social == "linkedin")
                            {
                                HtmlMeta linkedInTitle = new HtmlMeta();
                                linkedInTitle.Attributes.Add("property", "og:title");
                                // For LinkedIn the invitation is joined into one og:title.
                                linkedInTitle.Content = title + " " + description;
                                metaTags.Controls.Add(linkedInTitle);
                            }
                            else if (social == "twitter")
                            {
                                HtmlMeta telte = new HtmlMeta();
                                telte.Attributes.Add("name", "twitter:title");
                                telte.Content = title;
                                metaTags.Controls.Add(telte);

                                HtmlMeta telIt = new HtmlMeta();
                                telIt.Attributes.Add("name", "twitter:description");
                                telIt.Content = description;
                                metaTags.Controls.Add(telIt);

                            }
                            else
                            {
                                // Other networks get the GO variants: a short title with the rest
                                // in the description.
                                HtmlMeta factName = new HtmlMeta();
                                factName.Attributes.Add("property", "og:title");
                                factName.Content = titleGO;
                                metaTags.Controls.Add(factName);

                                HtmlMeta ogD = new HtmlMeta();
                                ogD.Attributes.Add("property", "og:description");
                                ogD.Content = descriptionGO;
                                metaTags.Controls.Add(ogD);
                            }

                        }

                        HtmlMeta ogImage = new HtmlMeta();
                        // LinkedIn reads og:image; other networks get og:image:secure_url, and
                        // twitter:image below is added for all.
                        if (social == "linkedin") ogImage.Attributes.Add("property", "og:image");
                        else ogImage.Attributes.Add("property", "og:image:secure_url");
                        ogImage.Content = image;
                        metaTags.Controls.Add(ogImage);

                        HtmlMeta ogUrl = new HtmlMeta();
                        ogUrl.Attributes.Add("name", "redirect");
                        ogUrl.Attributes.Add("property", "og:url");
                        ogUrl.Content = "http://" + subDomain + "." + mainDomain + "/productdetail/" + productDetail.ProductID + "/return from social?lang=" + language;
                        metaTags.Controls.Add(ogUrl);

                        HtmlMeta twitterImage = new HtmlMeta();
                        twitterImage.Attributes.Add("name", "twitter:image");
                        twitterImage.Content = image;
                        metaTags.Controls.Add(twitterImage);

                        // The Twitter site, card and app URL tags are added whatever network was
                        // requested; the card type is summary.
                        HtmlMeta twitterSite = new HtmlMeta();
                        twitterSite.Attributes.Add("name", "twitter:site");
                        twitterSite.Content = "EvraFen";
                        metaTags.Controls.Add(twitterSite);

                        HtmlMeta twitterCard = new HtmlMeta();
                        twitterCard.Attributes.Add("name", "twitter:card");
                        twitterCard.Content = "summary";
                        metaTags.Controls.Add(twitterCard);

                        HtmlMeta twitterUrl = new HtmlMeta();
                        twitterUrl.Attributes.Add("name", "twitter:app:url:googleplay");
                        // Same storefront address as og:url.
                        twitterUrl.Content = "http://" + subDomain + "." + mainDomain + "/productdetail/" + productDetail.ProductID + "/return from social?lang=" + language;
                        metaTags.Controls.Add(twitterUrl);
                    }
                }
            }
        }

        private async Task<Product> GetProductDetails(int prodID, string language, int? custID)
        {
            Product ret = null;
            List<Product> list = new List<Product>();

            // Only letters, digits and hyphen pass, so "en" or "da-DK" are fetched but "en/x"
            // returns null without a request. An absent customer leaves customerID= empty in the
            // query.
            if (!language.All(c => char.IsLetterOrDigit(c) || c == '-')) return null;

            string URL = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + "api/" + language + "/products/" + prodID + "?customerID=" + (custID.HasValue ? custID.ToString() : "");

            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(URL);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;

                // A non-success status or any exception leaves ret null.
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    ret = JsonConvert.DeserializeObject<Product>(data);
                }
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Posts a ResizeImageRequest as JSON to the fixed en resize endpoint and returns the
        /// deserialized reply. ret starts as an empty ResizeImageResponse, so a failed status or an
        /// exception returns that empty object, not null; only a JSON body of null yields null.
        /// </summary>
        private async Task<ResizeImageResponse> GetProductNewImage(int productImageID, string newImageName, int width, int height, bool isCustomerImage)
        {
            ResizeImageResponse ret = new ResizeImageResponse();
            List<ResizeImageResponse> lists = new List<ResizeImageResponse>();

            ResizeImageRequest parameters = new ResizeImageRequest();
            parameters.ProductImageID = productImageID;
            parameters.NewImageName = newImageName;
            parameters.Width = width;
            parameters.Height = height;
            parameters.isCustomerImage = isCustomerImage;

            string URLs = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + "api/en/products/resizeproductimage";

            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(URLs);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                string serilized = JsonConvert.SerializeObject(parameters);
                var inputMessage = new HttpRequestMessage
                {
                    Content = new StringContent(serilized, Encoding.UTF8, "application/json")
                };
                var response = client.PostAsync(client.BaseAddress, inputMessage.Content).Result;

                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    ret = JsonConvert.DeserializeObject<ResizeImageResponse>(data);
                }
            }
            catch { }

            return ret;
        }
    }
}
