/*
 * Builds the paging settings that controller actions pass to the data layer, as a
 * BasePagingClass<T> holding PageSize and PageIndex, taking them from the arguments or the current
 * query string.
 */
using Models;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public class BaseController<T> : ApiController
    {
        /// <summary>
        /// If either argument is null, both values come from the query string instead. There,
        /// pageSize defaults to 20 and pageIndex to 1 when missing or non-numeric, and values of 0
        /// or below become 1, so pageSize=-5&amp;pageIndex=0 gives 1 and 1. When both arguments are
        /// given, they are used unchanged.
        /// </summary>
        public BasePagingClass<T> ApplyPaging(string dummy, int? pageIndex = null, int? pageSize = null)
        {
            int defPageSize;
            int defPageIndex;
            if (pageIndex == null || pageSize == null)
            {
                if (HttpContext.Current.Request.QueryString["pageSize"] != null &&
                    int.TryParse(HttpContext.Current.Request.QueryString["pageSize"].ToString(), out defPageSize))
                {
                    if (defPageSize <= 0)
                        defPageSize = 1;
                }
                else
                {
                    defPageSize = 20;
                }

                if (HttpContext.Current.Request.QueryString["pageIndex"] != null &&
                  int.TryParse(HttpContext.Current.Request.QueryString["pageIndex"].ToString(), out defPageIndex))
                {
                    if (defPageIndex <= 0)
                        defPageIndex = 1;
                }
                else
                {
                    defPageIndex = 1;
                }
            }
            else
            {
                defPageSize = pageSize.Value;
                defPageIndex = pageIndex.Value;
            }
            return new BasePagingClass<T>
            {
                PageSize = defPageSize,
                PageIndex = defPageIndex
            };
        }
    }
}
