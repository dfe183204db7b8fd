/*
 * Serves folders and their products. It lists a user's folders, returns one folder with a page of
 * its products, and creates, updates, fills and deletes folders. Each action builds its inputs
 * from the route and optional query-string values: a missing or non-numeric number becomes null
 * and a missing type becomes an empty string. It then calls a new DataLayer.Folders instance. The
 * single-folder read also normalises paging and reshapes the result so its products travel in
 * ItemsCollection, while PUT, POST and DELETE share one route template and are told apart only by
 * HTTP verb.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public class FoldersController : ApiController
    {
        /// <summary>
        /// Gets the folders.
        /// </summary>
        /// <param name="user_id">The user identifier.</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/{user_id}/folders")]
        public List<Folder> GetFolders(int user_id)
        {
            // Language comes from the route; user_id is bound from the path segment of the same
            // route.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }
            // foldersType defaults to an empty string, not null, so the data layer always gets a
            // string.
            string foldersType = "";
            if (HttpContext.Current.Request.QueryString["foldersType"] != null)
            {
                foldersType = HttpContext.Current.Request.QueryString["foldersType"].ToString();
            }
            int? currencyID = null;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null)
            {
                int _currencyID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out _currencyID))
                {
                    currencyID = _currencyID;
                }
            }

            // All filters are optional and pass through as read; the boolean argument is always
            // false in this list call.
            var folders = new DataLayer.Folders().getFolders(language_id, user_id, false, currencyID, customerID, foldersType);
            if (folders.Count == 0)
            {
                return new List<Folder>();
            }
            else
            {
                return folders;
            }
        }

        /// <summary>
        /// Gets the folder.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        /// <exception cref="HttpResponseException">Not Found</exception>
        [HttpGet]
        [Route("api/{language_id}/folders/{id}")]
        public Folder GetFolder(int id)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            bool filterBatchProducts = (HttpContext.Current.Request.QueryString["filterBatchProducts"] != null && HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true");

            // Page size: a missing or non-numeric value falls back to 20, and a parsed value of
            // zero or below is raised to 1; pageSize=abc gives 20, pageSize=-5 gives 1,
            // pageSize=50 stays 50.
            int pageSize;
            if (HttpContext.Current.Request.QueryString["pageSize"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["pageSize"].ToString(), out pageSize))
            {
                if (pageSize <= 0)
                {
                    pageSize = 1;
                }
            }
            else
            {
                pageSize = 20;
            }

            // Page index follows the same checks but falls back to 1 in both cases, so it is never
            // below 1 and the first page is 1.
            int pageIndex;
            if (HttpContext.Current.Request.QueryString["pageIndex"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["pageIndex"].ToString(), out pageIndex))
            {
                if (pageIndex <= 0)
                {
                    pageIndex = 1;
                }
            }
            else
            {
                pageIndex = 1;
            }
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }

            string foldersType = "";
            if (HttpContext.Current.Request.QueryString["foldersType"] != null)
            {
                foldersType = HttpContext.Current.Request.QueryString["foldersType"].ToString();
            }
            int? currencyID = null;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null)
            {
                int _currencyID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out _currencyID))
                {
                    currencyID = _currencyID;
                }
            }

            // sortBy and colorID are passed as raw integers whose meaning is left to the data
            // layer; bad input becomes null.
            int? sortBy = null;
            if (HttpContext.Current.Request.QueryString["sortBy"] != null)
            {
                int _sortBy;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["sortBy"].ToString(), out _sortBy))
                {
                    sortBy = _sortBy;
                }
            }

            int? colorID = null;
            if (HttpContext.Current.Request.QueryString["colorID"] != null)
            {
                int _colorID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["colorID"].ToString(), out _colorID))
                {
                    colorID = _colorID;
                }
            }

            // Every normalised value goes to the data layer in one call; a null result means the
            // folder was not found.
            var folder = new DataLayer.Folders().getFolder(id, pageSize, pageIndex, language_id, currencyID, customerID, foldersType, filterBatchProducts, sortBy, colorID);
            if (folder == null)
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), "Folder not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Folder not found."));
            }

            // The final paging values are copied onto the folder, so the response reports the page
            // actually used after clamping.
            folder.PageIndex = pageIndex;
            folder.PageSize = pageSize;
            // Products move from ProductsPreview to ItemsCollection and the old property is
            // cleared, so the list appears only once in the serialized response.
            folder.ItemsCollection = folder.ProductsPreview;
            folder.ProductsPreview = null;
            return folder;
        }

        /// <summary>
        /// Creates the folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns></returns>
        public int? CreateFolder(Folder folder)
        {
            // Returns the data layer's nullable id result as is; no validation happens here.
            return new DataLayer.Folders().createFolder(folder);
        }

        /// <summary>
        /// Updates the folder.
        /// </summary>
        /// <param name="folder_id">The folder identifier.</param>
        /// <param name="folder">The folder.</param>
        /// <returns></returns>
        [HttpPut]
        [Route("api/{language_id}/folders/{folder_id}")]
        public bool PUT_Folder(int folder_id, Folder folder)
        {
            // The route's folder id and the body are passed separately to the data layer, and the
            // returned flag is the update's outcome.
            return new DataLayer.Folders().updateFolder(folder, folder_id);
        }

        /// <summary>
        /// Adds the product to folder.
        /// </summary>
        /// <param name="folder_id">The folder identifier.</param>
        /// <param name="prodPrewList">The product preview list.</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/folders/{folder_id}")]
        public bool AddProductToFolder(int folder_id, List<ProductPreview> prodPrewList)
        {
            // POST on a folder's route hands the posted product previews to the data layer to
            // store against that folder.
            return new DataLayer.Folders().updateFoldersProducts(folder_id, prodPrewList);
        }

        /// <summary>
        /// Deletes the folder.
        /// </summary>
        /// <param name="folder_id">The folder identifier.</param>
        /// <returns></returns>
        [HttpDelete]
        [Route("api/{language_id}/folders/{folder_id}")]
        public string DeleteFolder(int folder_id)
        {
            // Returns the data layer's string result directly as the response body.
            return new DataLayer.Folders().deleteFolder(folder_id);
        }
    }
}
