/*
 * Checks lookup endpoints of the back end through Api calls: payment types, the payment types open
 * to a caller, and languages. The language tests create their own rows and read them back, so each
 * step depends on the ID returned by the create call before it.
 */
using System.Linq;
using System.Net;
using NUnit.Framework;

namespace BackEnd.Tests
{
    public class ReferenceDataTests
    {
        [Test]
        public void PaymentTypesAreListedInTheRoutesLanguage()
        {
            // The route's language segment, here da, sets the language of Name while Code stays
            // the same, so the row is found by Code.
            var answer = Api.Get("api/da/paymenttypes");
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            var invoice = answer.Json.Single(p => (string)p["Code"] == "Invoice");
            Assert.AreEqual("Faktura", (string)invoice["Name"]);
        }

        [Test]
        public void AvailablePaymentTypesNeedAUserOrACustomer()
        {
            // Without a customerID or a user the route is rejected; with a customerID it answers
            // OK with an empty list for that customer.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/availablepaymenttypes").Status);
            var answer = Api.Get("api/en/availablepaymenttypes?customerID=987654");
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.IsEmpty(answer.Json);
        }

        [Test]
        public void ALanguageIsCreatedListedAndUpdated()
        {
            var created = Api.Post("api/en/languages", new { Name = "Deutsch", Code = "de", ImageName = "de.png" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;

            Assert.IsTrue(Api.Get("api/en/languages").Json.Any(l => (int)l["LanguageID"] == id && (string)l["Code"] == "de"));

            // Posting to the ID route updates in place and answers 204 with no body, unlike the
            // create route, which returns the new ID as JSON.
            var updated = Api.Post("api/en/languages/" + id, new { Name = "German", Code = "de", ImageName = "de.png" });
            Assert.AreEqual(HttpStatusCode.NoContent, updated.Status, updated.Text);
            Assert.AreEqual("German", (string)Api.Get("api/en/languages/" + id).Json["Name"]);
        }

        [Test]
        public void DeletedLanguagesAreHiddenUnlessAskedFor()
        {
            // A language created with isDeleted set is left out of the plain list, appears only
            // with deleted=true, and its single-item route answers 404.
            var created = Api.Post("api/en/languages", new { Name = "Old", Code = "xx", ImageName = "xx.png", isDeleted = true });
            int id = (int)created.Json;
            Assert.IsFalse(Api.Get("api/en/languages").Json.Any(l => (int)l["LanguageID"] == id));
            Assert.IsTrue(Api.Get("api/en/languages?deleted=true").Json.Any(l => (int)l["LanguageID"] == id));
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/languages/" + id).Status);
        }

    }
}
