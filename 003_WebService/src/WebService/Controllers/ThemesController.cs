/*
 * Returns the themes read from the data layer as a list.
 */
using System.Collections.Generic;
using System.Web.Http;
using Models;

namespace WebService.Controllers
{
    public class ThemesController : ApiController
    {
        [HttpGet]
        [Route("api/{language_id}/themes")]
        public List<Theme> GetAllThemes()
        {
            var themes = new DataLayer.Themes().getThemes();
            // An empty data-layer result is replaced by a fresh empty list.
            if (themes.Count == 0)
            {
                var themess = new List<Theme>();
                return themess;
            }

            return themes;
        }
    }
}
