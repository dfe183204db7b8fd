/*
 * Exposes supplier print techniques through three fixed routes: list all, insert and update. Each
 * action passes its model straight to the SupplierPrintTechnique instance made in the constructor
 * and returns that result, an int for insert and a bool for update.
 */
using System.Collections.Generic;
using System.Web.Http;

namespace WebService.Controllers
{
    using DataLayer;
    using Models;

    public class SupplierPrintTechniquesController : ApiController
    {
        private SupplierPrintTechnique _dal;

        public SupplierPrintTechniquesController()
        {
            _dal = new SupplierPrintTechnique();
        }

        [HttpGet]
        [Route("api/all/supplierprinttechniques/getall")]
        public List<SupplierPrintTechniquesModel> GetAll()
        {
            return _dal.GetAll();
        }

        [HttpPost]
        [Route("api/all/supplierprinttechniques/addnew")]
        public int Insert(SupplierPrintTechniquesModel sptm)
        {
            return _dal.Insert(sptm);
        }

        [HttpPost]
        [Route("api/all/supplierprinttechniques/update")]
        public bool Update(SupplierPrintTechniquesModel sptm)
        {
            return _dal.Update(sptm);
        }
    }
}
