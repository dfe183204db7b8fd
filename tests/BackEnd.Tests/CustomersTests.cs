/*
 * Runs end-to-end NUnit tests against the back-end web service over HTTP, covering customers
 * (shops), roles, admin users, shop users, budgets, logos, one-time codes, SMS, reward points and
 * change history. Each test builds its own records through the private helpers: CreateCustomer
 * posts a shop, CreateAdminUser posts an admin, and CreateUser uploads a workbook built by Xlsx to
 * the bulk-creation endpoint and then sets the password. Effects that leave the service are
 * checked on disk: FromMailTo polls the mail pickup folder found by RepositoryRoot, and the SMS
 * test reads a web-server access log. Names made by Unique keep records from different tests and
 * runs apart, and the static HttpClient sends the requests the Api calls do not, such as multipart
 * uploads and Basic authentication headers.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace BackEnd.Tests
{
    /// <summary>
    /// Tests share no instance state; they share only the static Client and the records the service
    /// keeps, so a test must create its own records or look them up before use.
    /// </summary>
    public class CustomersTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, and the first 10 are kept, so
        /// Unique("Shop") gives "Shop" plus 10 hex digits, 14 characters in all.
        /// </summary>
        static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Walks one shop through its whole life: create, the read variants, update, paged listing,
        /// delete, and the behaviour after deletion.
        /// </summary>
        [Test]
        public void CustomerIsCreatedReadUpdatedListedAndDeleted()
        {
            string name = Unique("Shop");
            int id = CreateCustomer(name);

            // CreateCustomer sent languages 1 and 2, payment type 3 and one theme, so the
            // read-back is checked against exactly those values.
            var customer = Api.Get("api/en/customers/" + id).Json;
            Assert.AreEqual(name, (string)customer["Name"]);
            Assert.AreEqual("en", (string)customer["DefaultLanguageCode"]);
            // AreEquivalent ignores order, so the test does not depend on the order in which the
            // service returns the languages.
            CollectionAssert.AreEquivalent(new[] { 1, 2 }, customer["Languages"].Select(l => (int)l["LanguageID"]));
            Assert.AreEqual("Invoice", (string)customer["PaymentTypes"].Single()["Name"]);
            Assert.AreEqual("#123456", (string)customer["Themes"].Single()["Main"]);
            // The lookup is by the lowercased name, and a whole customer object comes back; the
            // subdomain check on the next line relies on CreateCustomer having set DomainName to
            // that same lowercased name.
            Assert.AreEqual(id, (int)Api.Get("api/en/customers?name=" + name.ToLower()).Json["CustomerID"]);
            Assert.AreEqual(name.ToLower(), (string)Api.Get("api/en/customers/subdomain?customerName=" + name).Json["Subdomain"]);
            StringAssert.Contains(name, Api.Get("api/en/customers/subdomains").Text);
            // The cName query answers a bare JSON string, the default language code, instead of an
            // object, hence Value<string>() on the root token.
            Assert.AreEqual("en", Api.Get("api/en/customers?cName=" + name.ToLower()).Json.Value<string>());

            // The update sends Action "update" for the shop and Action "delete" for language 1,
            // with DefaultLanguageID 2, so afterwards only language 2 should remain and be marked
            // default.
            var updated = Api.Post("api/en/customers/" + id, new
            {
                Name = name, CompanyName = "Renamed Ltd", DomainName = name.ToLower(), DefaultLanguageID = 2, ContactEmail = name + "@shop.example", Action = "update",
                Languages = new[] { new { LanguageID = 1, Position = 1, Action = "delete" } }
            });
            // The response text is passed as the failure message, so a failed status shows the
            // service's error body.
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            customer = Api.Get("api/en/customers/" + id).Json;
            Assert.AreEqual("Renamed Ltd", (string)customer["CompanyName"]);
            Assert.AreEqual(name.ToLower(), (string)Api.Get("api/en/customers/subdomain?customerName=" + name).Json["Subdomain"]);
            Assert.AreEqual(2, (int)customer["Languages"].Single()["LanguageID"]);
            Assert.IsTrue((bool)customer["Languages"].Single()["IsDefault"]);
            // The update is expected to mail the contact address, and the captured paragraph must
            // name the new company name.
            Assert.AreEqual("The webshop Renamed Ltd is ready.", FromMailTo(name + "@shop.example", "<p>(The webshop .*)</p>"));

            var page = Api.Get("api/en/customers?CustomerID=" + id).Json;
            Assert.AreEqual(1, (int)page["TotalItemsCount"]);
            Assert.AreEqual(name, (string)page["ItemsCollection"].Single()["Name"]);
            // With pageSize 1 one item comes back, while TotalItemsCount still counts every match,
            // so it must exceed the single item returned.
            var pageOfOne = Api.Get("api/en/customers?pageSize=1&pageIndex=1").Json;
            Assert.AreEqual(1, pageOfOne["ItemsCollection"].Count());
            Assert.Greater((int)pageOfOne["TotalItemsCount"], 1);

            // The first delete answers "true" and a second delete of the same id answers "false".
            Assert.AreEqual("true", Api.Delete("api/en/customers/" + id).Text);
            // After deletion a plain read fails with status 500, yet adding deleted=true still
            // returns the record with its name.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Get("api/en/customers/" + id).Status);
            Assert.IsNotNull(Api.Get("api/en/customers/" + id + "?deleted=true").Json["Name"]);
            Assert.AreEqual("false", Api.Delete("api/en/customers/" + id).Text);
        }

        /// <summary>
        /// Checks that creation rejects two user guides with the same LanguageID, and that the
        /// validating route names each missing field, domain name or logo, before it accepts both.
        /// </summary>
        [Test]
        public void ACustomerNeedsOneUserGuideALanguageAndTheValidatedRouteADomainAndLogo()
        {
            var guides = new[] { new { LanguageID = 1, FileName = "a.pdf" }, new { LanguageID = 1, FileName = "b.pdf" } };
            // Both guides carry LanguageID 1, and the plain route answers 400 for that.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/customers", new { Name = Unique("Shop"), UserGuides = guides }).Status);
            // Each call leaves out one of the two required fields, and the error text must name
            // the missing one.
            StringAssert.Contains("Domain Name", Api.Post("api/en/customersWithValidation", new { Name = Unique("Shop"), ImageName = "logo.png" }).Text);
            StringAssert.Contains("Logo", Api.Post("api/en/customersWithValidation", new { Name = Unique("Shop"), DomainName = Unique("d") }).Text);
            var created = Api.Post("api/en/customersWithValidation", new { Name = Unique("Shop"), DomainName = Unique("d"), ImageName = "logo.png" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // A successful validated create answers the new id as a bare JSON number, which is
            // cast straight to int.
            Assert.AreEqual("logo.png", (string)Api.Get("api/en/customers/" + (int)created.Json).Json["ImageName"]);
        }

        /// <summary>
        /// A shop made with ParentCustomerID must show up in the parent's child list, in the list
        /// endpoint and on both sides of the relation.
        /// </summary>
        [Test]
        public void ChildShopsAreListedUnderTheirParent()
        {
            int parent = CreateCustomer(Unique("Parent"));
            var child = Api.Post("api/en/customers", new { Name = Unique("Child"), DomainName = Unique("child"), ParentCustomerID = parent });
            int childID = (int)child.Json;

            // Filtering the list by the parent gives only the child; returnParentCustomer=true
            // adds the parent itself, so the count becomes 2.
            Assert.AreEqual(childID, (int)Api.Get("api/en/customers/list?ParentCustomerID=" + parent).Json.Single()["CustomerID"]);
            Assert.AreEqual(2, Api.Get("api/en/customers/list?ParentCustomerID=" + parent + "&returnParentCustomer=true").Json.Count());
            Assert.AreEqual(childID, (int)Api.Get("api/en/customers/" + parent).Json["ChildCustomers"].Single()["CustomerID"]);
            Assert.AreEqual(parent, (int)Api.Get("api/en/customers/" + childID).Json["ParentCustomerID"]);

            // The domain query is an availability check: a domain already held by the child
            // answers "false", a fresh unique one "true".
            Assert.AreEqual("false", Api.Get("api/en/customers?domain=" + Api.Get("api/en/customers/" + childID).Json["DomainName"]).Text);
            Assert.AreEqual("true", Api.Get("api/en/customers?domain=" + Unique("free")).Text);
        }

        /// <summary>
        /// Sets three shop switches through their PUT endpoints and reads them back; an unknown id
        /// must answer "false".
        /// </summary>
        [Test]
        public void ShopSwitchesAreSaved()
        {
            int id = CreateCustomer(Unique("Shop"));
            Assert.AreEqual("true", Api.Put("api/en/UpdateOpenbookStatus", new { CustomerID = id, Status = true }).Text);
            Assert.AreEqual("true", Api.Put("api/en/UpdateWebshopPublish", new { CustomerID = id, Status = true }).Text);
            Assert.AreEqual("true", Api.Put("api/en/UpdateWebshopdropdownStatus", new { CustomerID = id, Status = true }).Text);
            var customer = Api.Get("api/en/customers/" + id).Json;
            Assert.IsTrue((bool)customer["IsOpenBook"]);
            // The property name is checked with this exact casing, which differs from the other
            // two switches.
            Assert.IsTrue((bool)customer["isWebShopActive"]);
            Assert.IsTrue((bool)customer["IsWebshopDropdown"]);
            Assert.AreEqual("false", Api.Put("api/en/UpdateOpenbookStatus", new { CustomerID = 987654, Status = true }).Text);
        }

        /// <summary>
        /// Covers a role's life: creation, the uniqueness of its name, an admin user joining and
        /// leaving, and the rule that an emptiness-guarded delete fails while the role has members.
        /// </summary>
        [Test]
        public void RoleIsCreatedAndAnAdminUserJoinsAndLeavesIt()
        {
            string roleName = Unique("Role");
            var created = Api.Post("api/en/roles", new { RoleName = roleName, Code = roleName, Description = "Buyers" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int roleID = (int)created.Json;
            // The listing must hold the new id together with the lowercased form of the name.
            Assert.IsTrue(Api.Get("api/en/roles").Json.Any(r => (int)r["RoleID"] == roleID && (string)r["LoweredRoleName"] == roleName.ToLower()));
            Assert.AreEqual("true", Api.Get("api/en/roles?rolename=" + roleName).Text);
            // A second role whose name differs only in case is refused; the body carries no id, so
            // Value<int?>() yields null.
            Assert.IsNull(Api.Post("api/en/roles", new { RoleName = roleName.ToUpper(), Code = "x" }).Json.Value<int?>());

            int adminID = CreateAdminUser(Unique("a") + "@shop.example", "Secret7x");
            // Membership is added by a POST with only query parameters and a null body.
            Assert.AreEqual("true", Api.Post("api/en/roles?adminUserID=" + adminID + "&roleID=" + roleID, null).Text);
            Assert.AreEqual("true", Api.Get("api/en/roles?rolename=" + roleName + "&adminUserID=" + adminID).Text);
            Assert.AreEqual(roleID, (int)Api.Get("api/en/roles?adminUserID=" + adminID).Json.Single()["RoleID"]);
            Assert.AreEqual(adminID, (int)Api.Get("api/en/adminusers?roleName=" + roleName).Json.Single()["AdminUserID"]);

            // With deleteOnlyIfRoleIsEmpty=true the delete must fail while the admin is still a
            // member.
            Assert.AreEqual("false", Api.Delete("api/en/roles?rolename=" + roleName + "&deleteOnlyIfRoleIsEmpty=true").Text);
            // Passing adminUserID with the role name removes that one membership and not the role.
            Assert.AreEqual("true", Api.Delete("api/en/roles?rolename=" + roleName + "&adminUserID=" + adminID).Text);
            Assert.AreEqual("false", Api.Get("api/en/roles?rolename=" + roleName + "&adminUserID=" + adminID).Text);
            // Once the role has no members the guarded delete succeeds and the role no longer
            // exists.
            Assert.AreEqual("true", Api.Delete("api/en/roles?rolename=" + roleName + "&deleteOnlyIfRoleIsEmpty=true").Text);
            Assert.AreEqual("false", Api.Get("api/en/roles?rolename=" + roleName).Text);
            // A role that is gone answers "false" even with the guard turned off.
            Assert.AreEqual("false", Api.Delete("api/en/roles?rolename=" + roleName + "&deleteOnlyIfRoleIsEmpty=false").Text);
        }

        /// <summary>
        /// Covers an admin user's life: creation, sign-in by query, full and single-field updates,
        /// and what deletion does to reads and sign-in.
        /// </summary>
        [Test]
        public void AdminUserIsCreatedSignsInIsUpdatedAndDeleted()
        {
            string email = Unique("admin") + "@shop.example";
            int id = CreateAdminUser(email, "Secret7x");
            Assert.AreEqual(email, (string)Api.Get("api/en/adminusers/" + id).Json["Email"]);

            // Sign-in is a GET carrying the user name and password as query parameters, answering
            // the admin on success and 404 on a wrong password.
            Assert.AreEqual(id, (int)Api.Get("api/en/adminusers?username=" + email + "&password=Secret7x").Json["AdminUserID"]);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/adminusers?username=" + email + "&password=Wrong7xy").Status);

            var put = Api.Put("api/en/adminusers/" + id, new { AdminUserID = id, Email = email, Name = "New Name", City = "Odense" });
            // A full PUT answers 204 with no body, so the change is checked by a fresh read.
            Assert.AreEqual(HttpStatusCode.NoContent, put.Status, put.Text);
            Assert.AreEqual("Odense", (string)Api.Get("api/en/adminusers/" + id).Json["City"]);
            // The path segment "Field=Value" updates one field; "StoreName=Main" is accepted,
            // while "Password=x" answers "false".
            Assert.AreEqual("true", Api.Put("api/en/adminusers/" + id + "/StoreName=Main", null).Text);
            Assert.AreEqual("Main", (string)Api.Get("api/en/adminusers/" + id).Json["StoreName"]);
            Assert.AreEqual("false", Api.Put("api/en/adminusers/" + id + "/Password=x", null).Text);

            Assert.AreEqual("true", Api.Delete("api/en/adminusers/" + id).Text);
            // After deletion the plain read gives 404, deleted=true still finds the record, and
            // the old credentials no longer sign in.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/adminusers/" + id).Status);
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/adminusers/" + id + "?deleted=true").Status);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/adminusers?username=" + email + "&password=Secret7x").Status);
        }

        /// <summary>
        /// Each weak password must be refused with 400, and a second account with the same address
        /// and password must be refused by its error text.
        /// </summary>
        [Test]
        public void AdminUserPasswordsMustBeComplexAndNotRepeatAnAccount()
        {
            string email = Unique("pw") + "@shop.example";
            // The cases are too short, no digits, runs of repeated characters, and the address's
            // local part followed by a digit; the failing value is passed as the assertion
            // message.
            foreach (var weak in new[] { "abc12", "nodigits", "Saaa777x", email.Split('@')[0] + "7" })
                Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/adminusers", new { Email = email, Password = weak }).Status, weak);
            CreateAdminUser(email, "Secret7x");
            StringAssert.Contains("same credentials", Api.Post("api/en/adminusers", new { Email = email, Password = "Secret7x" }).Text);
        }

        /// <summary>
        /// Resets an admin password by mail, then checks the recovery call rejects a mismatch, a
        /// wrong generated password and a weak new one before accepting a valid one.
        /// </summary>
        [Test]
        public void AdminUserPasswordIsResetByMailAndRecovered()
        {
            string email = Unique("reset") + "@shop.example";
            int id = CreateAdminUser(email, "Secret7x");
            Assert.AreEqual("true", Api.Post("api/en/adminusers?email=" + email, null).Text);
            // The mail holds a 36-character password of hex digits and hyphens, and the old
            // password stops working once it is sent.
            string generated = FromMailTo(email, "generated password: ([0-9a-f-]{36})");
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/adminusers?username=" + email + "&password=Secret7x").Status);

            string recover = "api/en/adminusers?email=" + email + "&autopass=" + generated;
            // The new and confirmation passwords differ here, so the service answers "false".
            Assert.AreEqual("false", Api.Post(recover + "&newpass=Better8y&confpass=Better9y", null).Text);
            Assert.AreEqual("false", Api.Post("api/en/adminusers?email=" + email + "&autopass=wrong&newpass=Better8y&confpass=Better8y", null).Text);
            // Both passwords match but fail the complexity rules, which answers 400 instead of
            // "false".
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post(recover + "&newpass=bad&confpass=bad", null).Status);
            Assert.AreEqual("true", Api.Post(recover + "&newpass=Better8y&confpass=Better8y", null).Text);
            Assert.AreEqual(id, (int)Api.Get("api/en/adminusers?username=" + email + "&password=Better8y").Json["AdminUserID"]);
        }

        /// <summary>
        /// The authentication test endpoint answers 200 only for valid Basic credentials, and 401
        /// for a wrong password or no header.
        /// </summary>
        [Test]
        public void AuthenticationTestAnswersOnlyAValidLogin()
        {
            string email = Unique("basic") + "@shop.example";
            CreateAdminUser(email, "Secret7x");
            Assert.AreEqual(HttpStatusCode.OK, GetWithBasicAuth("api/en/authenticationtest", email + ":Secret7x"));
            Assert.AreEqual(HttpStatusCode.Unauthorized, GetWithBasicAuth("api/en/authenticationtest", email + ":Wrong7xy"));
            Assert.AreEqual(HttpStatusCode.Unauthorized, GetWithBasicAuth("api/en/authenticationtest", null));
        }


        /// <summary>
        /// Follows a shop user from bulk creation through reads, mails, sign-in, updates and paged
        /// listing to deletion.
        /// </summary>
        [Test]
        public void UserIsListedReadUpdatedSignsInAndIsDeleted()
        {
            int customerID = CreateCustomer(Unique("Shop"));
            string email = Unique("user") + "@shop.example";
            int id = CreateUser(customerID, email, "Secret7x");

            var user = Api.Get("api/en/users/" + id).Json;
            Assert.AreEqual("Ann Berg", (string)user["Name"]);
            // Both mails come from CreateUser: the password set by an admin sends a notice, and
            // the captured link must carry the address in its activeusername parameter.
            Assert.AreEqual("Your password was changed by an administrator.", FromMailTo(email, "<p>(Your password.*)</p>"));
            Assert.AreEqual("http://shop.localhost?activeusername=" + email, FromMailTo(email, "href='([^']*activeusername[^']*)'"));
            // The user holds only the role CreateUser ensures exists.
            Assert.AreEqual("User", (string)user["Roles"].Single()["Code"]);

            var login = Api.Post("api/en/users/login", new { UserName = email, Password = "Secret7x", CustomerID = customerID, RoleCode = "User" });
            Assert.AreEqual(HttpStatusCode.OK, login.Status, login.Text);
            Assert.AreEqual(id, (int)login.Json["UserID"]);
            // Sign-in needs the right password and also the role code the user holds; a role the
            // user lacks also gives 404.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/users/login", new { UserName = email, Password = "Wrong7xy", CustomerID = customerID, RoleCode = "User" }).Status);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/users/login", new { UserName = email, Password = "Secret7x", CustomerID = customerID, RoleCode = "Webshop_Manager" }).Status);
            Assert.AreEqual(HttpStatusCode.OK, GetWithBasicAuth("api/en/authenticationtest", email + ":Secret7x"));

            // A PUT with only the user name and delivery country misses required fields and
            // answers 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/users/" + id, new { UserName = email, DeliveryCountry = "DK" }).Status);
            // The full PUT answers 200 with the updated user, so the name is read from the
            // response body.
            var put = Api.Put("api/en/users/" + id, new { UserName = email, Name = "Ann Hansen", Email = email, Country = "DK", DeliveryCountry = "DK", CustomerID = customerID, RoleCode = "User", PreviousRoleCode = "User" });
            Assert.AreEqual(HttpStatusCode.OK, put.Status, put.Text);
            Assert.AreEqual("Ann Hansen", (string)put.Json["Name"]);
            Assert.AreEqual("true", Api.Put("api/en/users/" + id + "/Department=Sales", null).Text);
            Assert.AreEqual("Sales", (string)Api.Get("api/en/users/" + id).Json["Department"]);

            // Page 1 of size 1 for this shop holds the one user, because each test makes its own
            // shop.
            var list = Api.Get("api/en/users/list/" + customerID + "?pageSize=1&pageIndex=1").Json;
            Assert.AreEqual(1, (int)list["TotalItemsCount"]);
            Assert.AreEqual(id, (int)list["ItemsCollection"].Single()["UserID"]);

            Assert.AreEqual("true", Api.Delete("api/en/users?id=" + id).Text);
            // After deletion the shop lists no users and the old credentials no longer sign in.
            Assert.AreEqual(0, (int)Api.Get("api/en/users/list/" + customerID).Json["TotalItemsCount"]);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/users/login", new { UserName = email, Password = "Secret7x", CustomerID = customerID, RoleCode = "User" }).Status);
        }

        /// <summary>
        /// Covers a budget's life: creation, the current-budget view, update, disabling and
        /// deletion.
        /// </summary>
        [Test]
        public void UserBudgetIsCreatedListedUpdatedSwitchedAndDeleted()
        {
            // Next(99999) returns 0 to 99998, so the user id falls in 900000 to 999998, a range
            // apart from the logo and period tests.
            int userID = 900000 + new Random().Next(99999);
            // The validity period runs from yesterday to 30 days ahead, so today falls inside it
            // and the budget counts as current.
            var created = Api.Post("api/en/userbudgets", new { UserID = userID, CurrencyID = 1, AmountTotal = 500m, ValidFrom = DateTime.Today.AddDays(-1), ValidTo = DateTime.Today.AddDays(30) });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            var budget = Api.Get("api/en/userbudgets/" + userID).Json.Single();
            int id = (int)budget["UserBudgetID"];
            Assert.AreEqual(500m, (decimal)budget["AmountLeft"]);
            // A new budget has nothing spent, so the amount left equals the 500 total for both the
            // list and the current view of currency 1.
            Assert.AreEqual(500m, (decimal)Api.Get("api/en/usercurrentbudget/" + userID + "/1").Json["AmountLeft"]);

            var updated = Api.Post("api/en/userbudgets/" + id, new { UserID = userID, CurrencyID = 1, AmountTotal = 800m, AmountLeft = 300m, ValidFrom = DateTime.Today.AddDays(-1), ValidTo = DateTime.Today.AddDays(30), isEnabled = true });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            budget = Api.Get("api/en/userbudgets/" + userID).Json.Single();
            Assert.AreEqual(800m, (decimal)budget["AmountTotal"]);
            // Spent is derived from the values sent: total 800 minus left 300 gives 500.
            Assert.AreEqual(500m, (decimal)budget["AmountSpent"]);

            // The call carries no body and flips the enabled flag, here from enabled to disabled.
            Assert.AreEqual("true", Api.Put("api/en/enabledisableuserbudget/" + id, null).Text);
            Assert.IsFalse((bool)Api.Get("api/en/userbudgets/" + userID).Json.Single()["isEnabled"]);
            // A disabled budget is not current, so the current-budget view answers JSON null.
            Assert.AreEqual(JTokenType.Null, Api.Get("api/en/usercurrentbudget/" + userID + "/1").Json.Type);

            Assert.AreEqual("true", Api.Delete("api/en/userbudgets/" + id).Text);
            // After deletion even the history listing is empty, and a second delete answers
            // "false".
            Assert.IsEmpty(Api.Get("api/en/userbudgets/" + userID + "?history=true").Json);
            Assert.AreEqual("false", Api.Delete("api/en/userbudgets/" + id).Text);
        }

        /// <summary>
        /// Budgets must have their start before their end and must not share a day with another
        /// budget of the same user and currency.
        /// </summary>
        [Test]
        public void UserBudgetPeriodsMustBeValidAndNotOverlap()
        {
            // Next(99999) gives user ids 800000 to 899998, apart from the ranges the other budget
            // and logo tests use.
            int userID = 800000 + new Random().Next(99999);
            DateTime from = DateTime.Today.AddDays(10), to = DateTime.Today.AddDays(20);
            // From and to are swapped, so the start lies after the end.
            StringAssert.Contains("Invalid period", Api.Post("api/en/userbudgets", new { UserID = userID, CurrencyID = 1, AmountTotal = 10m, ValidFrom = to, ValidTo = from }).Text);
            Api.Post("api/en/userbudgets", new { UserID = userID, CurrencyID = 1, AmountTotal = 10m, ValidFrom = from, ValidTo = to });
            // This period starts on the end day of the existing one, so the two share that day and
            // overlap; starting one day later is accepted.
            StringAssert.Contains("overlaps", Api.Post("api/en/userbudgets", new { UserID = userID, CurrencyID = 1, AmountTotal = 10m, ValidFrom = to, ValidTo = to.AddDays(5) }).Text);
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/userbudgets", new { UserID = userID, CurrencyID = 1, AmountTotal = 10m, ValidFrom = to.AddDays(1), ValidTo = to.AddDays(5) }).Status);

            var budgets = Api.Get("api/en/userbudgets/" + userID).Json;
            Assert.AreEqual(2, budgets.Count());
            int first = (int)budgets[0]["UserBudgetID"];
            // Stretching the first budget to two days past its end runs into the second, which
            // starts one day after that end.
            StringAssert.Contains("overlaps", Api.Post("api/en/userbudgets/" + first, new { UserID = userID, CurrencyID = 1, AmountTotal = 10m, AmountLeft = 10m, ValidFrom = from, ValidTo = to.AddDays(2) }).Text);
            // An amount left of 11 against a total of 10 is refused with a message about the
            // amount left.
            StringAssert.Contains("Amount left", Api.Post("api/en/userbudgets/" + first, new { UserID = userID, CurrencyID = 1, AmountTotal = 10m, AmountLeft = 11m, ValidFrom = from, ValidTo = to }).Text);
            StringAssert.Contains("Invalid UserBudgetID", Api.Post("api/en/userbudgets/987654", new { UserID = userID, CurrencyID = 1, AmountTotal = 10m, ValidFrom = from, ValidTo = to }).Text);
        }

        /// <summary>
        /// Saves two logos in one call, then checks the display names and URL, single deletion,
        /// repeated deletion and an empty batch.
        /// </summary>
        [Test]
        public void UserLogosAreCreatedListedAndDeleted()
        {
            // Next(99999) gives user ids 700000 to 799998.
            int userID = 700000 + new Random().Next(99999);
            // The stored name is a GUID followed by "_logo.png"; the listing must show only the
            // part after the GUID prefix as FileName, while "short.png" is shown unchanged.
            string stored = Guid.NewGuid() + "_logo.png";
            Assert.AreEqual("true", Api.Post("api/en/userlogos", new[] { new { UserID = userID, FileName = stored }, new { UserID = userID, FileName = "short.png" } }).Text);
            var logos = Api.Get("api/en/userlogos/" + userID).Json;
            Assert.AreEqual(2, logos.Count());
            var logo = logos.Single(l => (string)l["FullFileName"] == stored);
            Assert.AreEqual("logo.png", (string)logo["FileName"]);
            // The URL must end with the UserLogos folder and the full stored name.
            StringAssert.EndsWith("/UserLogos/" + stored, (string)logo["FileURL"]);

            Assert.AreEqual("true", Api.Delete("api/en/userlogos/" + (int)logo["LogoID"]).Text);
            Assert.AreEqual("short.png", (string)Api.Get("api/en/userlogos/" + userID).Json.Single()["FileName"]);
            Assert.AreEqual("false", Api.Delete("api/en/userlogos/" + (int)logo["LogoID"]).Text);
            // An empty array is refused with 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/userlogos", new object[0]).Status);
        }

        /// <summary>
        /// A sign-up code is mailed, then validation must reject a wrong code and a non-numeric
        /// code before accepting the right one.
        /// </summary>
        [Test]
        public void SignUpEmailOtpIsMailedAndValidated()
        {
            string email = Unique("otp") + "@shop.example", name = Unique("name");
            Assert.AreEqual("1", Api.Get("api/en/SignUpEmailOTP?Email=" + email + "&UserName=" + name).Text);
            // The code is the six digits in bold in the newest matching mail.
            string otp = FromMailTo(email, @"<b>(\d{6})</b>");

            // Adding 1 always gives a different number, for example "004512" becomes 4513 and
            // "999999" becomes 1000000, so this code is wrong.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/SignUpValidateOTP?OTP=" + (int.Parse(otp) + 1) + "&Email=" + email + "&UserName=" + name).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/SignUpValidateOTP?OTP=x&Email=" + email + "&UserName=" + name).Status);
            Assert.AreEqual("true", Api.Get("api/en/SignUpValidateOTP?OTP=" + otp + "&Email=" + email + "&UserName=" + name).Text);
        }

        /// <summary>
        /// The SMS endpoint answers "true", and the request it makes to the stub gateway is found
        /// in the web server's access log.
        /// </summary>
        [Test]
        public void SmsIsHandedToTheGateway()
        {
            // Next(10000000, 99999999) gives an eight-digit number from 10000000 to 99999998.
            string mobile = new Random().Next(10000000, 99999999).ToString();
            Assert.AreEqual("true", Api.Get("api/en/SMS/SendSMS?Mobile=" + mobile + "&Template=OTP&LanguageCode=en&CustomerId=1").Text);
            // The logged query must hold this mobile number, the URL-encoded message text and the
            // template id, with key and sender left empty.
            StringAssert.Contains("/stub/sms?key=&route=1&sender=&number=" + mobile + "&sms=Your%20one-time%20code%20has%20been%20sent%20to%20your%20e-mail.&templateid=1001", File.ReadAllText(Path.Combine(RepositoryRoot(), "var", "log", "nginx-access.log")));
        }


        /// <summary>
        /// A forgotten password is mailed, signs in, and the recovery call then sets a new one
        /// after checking the mailed password, complexity and confirmation.
        /// </summary>
        [Test]
        public void UserPasswordIsMailedWhenForgottenAndRecovered()
        {
            int customerID = CreateCustomer(Unique("Shop"));
            string email = Unique("forgot") + "@shop.example";
            int id = CreateUser(customerID, email, "Secret7x");

            var sent = Api.Post("api/en/users/ForgotPassword", new { UserName = email, CustomerID = customerID });
            Assert.AreEqual(HttpStatusCode.OK, sent.Status, sent.Text);
            string password = FromMailTo(email, "<b>([0-9a-f-]{36})</b>");
            // The mailed password must differ from the HashKey the listing shows, so the listing
            // does not expose the plain password.
            Assert.AreNotEqual(password, (string)Api.Get("api/en/users/list/" + customerID).Json["ItemsCollection"].Single()["HashKey"]);
            var login = new { UserName = email, Password = password, CustomerID = customerID, RoleCode = "User" };
            Assert.AreEqual(id, (int)Api.Post("api/en/users/login", login).Json["UserID"]);
            // An unknown user name answers 404.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/users/ForgotPassword", new { UserName = Unique("nobody"), CustomerID = customerID }).Status);

            string recover = "api/en/users?username=" + email + "&customerID=" + customerID + "&autopass=";
            // A wrong mailed password answers 404 here, a weak new one 400, and a mismatched
            // confirmation "false".
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post(recover + "Wrong7xy&newpass=Better8y&confpass=Better8y", null).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post(recover + password + "&newpass=weak&confpass=weak", null).Status);
            Assert.AreEqual("false", Api.Post(recover + password + "&newpass=Better8y&confpass=Better9y", null).Text);
            Assert.AreEqual("true", Api.Post(recover + password + "&newpass=Better8y&confpass=Better8y", null).Text);
            Assert.AreEqual(id, (int)Api.Post("api/en/users/login", new { UserName = email, Password = "Better8y", CustomerID = customerID, RoleCode = "User" }).Json["UserID"]);
        }

        /// <summary>
        /// Mails a six-digit code to a user found by address and validates it, then checks the
        /// EmailOTP endpoint and the shop name in its mail.
        /// </summary>
        [Test]
        public void UserEmailOtpIsMailedAndValidated()
        {
            int customerID = CreateCustomer(Unique("Shop"));
            string email = Unique("uotp") + "@shop.example";
            int id = CreateUser(customerID, email, "Secret7x");

            var info = Api.Get("api/en/ForgotPassOTP/" + email).Json;
            Assert.AreEqual(id, (int)info["UserId"]);
            Assert.AreEqual(email, (string)info["Email"]);
            string otp = FromMailTo(email, @"<b>(\d{6})</b>");
            Assert.AreEqual("true", Api.Get("api/en/ValidateOTP/" + id + "?OTP=" + otp + "&Email=" + email).Text);
            // The right code with the next user id is refused with 400, so the code is tied to the
            // user as well as the address.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/ValidateOTP/" + (id + 1) + "?OTP=" + otp + "&Email=" + email).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/ForgotPassOTP/" + Unique("nobody")).Status);

            Assert.AreEqual("1", Api.Get("api/en/EmailOTP/" + id + "?Email=" + email + "&UserName=Ann").Text);
            // EmailOTP answers "1" even for an unknown user id and address.
            Assert.AreEqual("1", Api.Get("api/en/EmailOTP/987654321?Email=" + Unique("nouser") + "@shop.example&UserName=Ann").Text);
            string shop = (string)Api.Get("api/en/customers/" + customerID).Json["Name"];
            // The shop name is read back from the shop and must appear as a whole paragraph in the
            // mail.
            Assert.AreEqual(shop, FromMailTo(email, "<p>(" + shop + ")</p>"));
        }


        /// <summary>
        /// A shop user joins a second role, cannot join it twice, is listed under it, and then
        /// leaves it.
        /// </summary>
        [Test]
        public void UserJoinsAndLeavesARole()
        {
            int customerID = CreateCustomer(Unique("Shop"));
            int id = CreateUser(customerID, Unique("role") + "@shop.example", "Secret7x");
            string roleName = Unique("Buyer");
            int roleID = (int)Api.Post("api/en/roles", new { RoleName = roleName, Code = roleName }).Json;

            Assert.AreEqual("true", Api.Post("api/en/roles?userID=" + id + "&roleID=" + roleID, null).Text);
            Assert.AreEqual("false", Api.Post("api/en/roles?userID=" + id + "&roleID=" + roleID, null).Text);
            // The user holds the role CreateUser ensures exists plus the new one, in any order.
            CollectionAssert.AreEquivalent(new[] { "User", roleName }, Api.Get("api/en/roles?userID=" + id).Json.Select(r => (string)r["Code"]));
            Assert.AreEqual(id, (int)Api.Get("api/en/users?roleName=" + roleName).Json.Single()["UserID"]);
            Assert.AreEqual("true", Api.Get("api/en/roles?rolename=" + roleName + "&userID=" + id).Text);

            Assert.AreEqual("true", Api.Delete("api/en/roles?rolename=" + roleName + "&userID=" + id).Text);
            Assert.AreEqual("false", Api.Get("api/en/roles?rolename=" + roleName + "&userID=" + id).Text);
            // Removing a membership that no longer exists answers "false".
            Assert.AreEqual("false", Api.Delete("api/en/roles?rolename=" + roleName + "&userID=" + id).Text);
        }

        /// <summary>
        /// Covers KYC status mails, language and currency settings, tokens, user searches, workbook
        /// import and permanent deletion.
        /// </summary>
        [Test]
        public void UserSettingsTokensSearchAndImportAreKept()
        {
            string shop = Unique("Shop");
            int customerID = CreateCustomer(shop);
            string email = Unique("set") + "@shop.example";
            int id = CreateUser(customerID, email, "Secret7x");
            // The KYC status call answers 204 with no body; the checks that follow expect both a
            // pending mail and an approval mail for the address.
            Assert.AreEqual(HttpStatusCode.NoContent, Api.Get("api/en/users/KYCStatus/" + id).Status);
            Assert.AreEqual("Your documents (KYC) are still to be approved.", FromMailTo(email, "<p>(Your documents.*)</p>"));
            Assert.AreEqual("Your documents are still to be approved", FromMailTo(email, "Subject: (Your documents.*?)\r"));
            Assert.AreEqual("Your account is approved", FromMailTo(email, "Subject: (Your account.*?)\r"));
            // The approval mail must name the company CreateCustomer gave the shop, the shop name
            // plus " Ltd".
            Assert.AreEqual(shop + " Ltd", FromMailTo(email, "your account at (.*?) is approved"));

            Assert.AreEqual("true", Api.Put("api/en/updateuserlanguageandcurrency/" + id, new { LanguageID = 2, CurrencyID = 7 }).Text);
            var user = Api.Get("api/en/users/" + id).Json;
            // The test expects language 2 to read back with the code "da".
            Assert.AreEqual("da", (string)user["UserLanguageCode"]);
            Assert.AreEqual(7, (int)user["CurrencyID"]);
            Assert.AreEqual("false", Api.Put("api/en/updateuserlanguageandcurrency/987654", new { LanguageID = 2, CurrencyID = 7 }).Text);

            // The token is answered as a bare JSON string and must then be the user's only token.
            string token = Api.Post("api/en/users/Token", new { UserID = id, ParentCustomerID = customerID, ChildCustomerID = customerID }).Json.Value<string>();
            Assert.IsNotEmpty(token);
            Assert.AreEqual(token, (string)Api.Get("api/en/users/" + id).Json["Tokens"].Single());
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/users/Token", new { UserID = 987654, ParentCustomerID = customerID, ChildCustomerID = customerID }).Status);

            // Search by the first name CreateUser put in the workbook, within this shop, must find
            // exactly this user.
            Assert.AreEqual(id, (int)Api.Get("api/en/users?name=Ann&customerID=" + customerID).Json.Single()["UserID"]);
            Assert.AreEqual("false", Api.Get("api/en/users?username=" + user["UserName"] + "&customerID=" + customerID + "&userID=0").Text);

            // Importing with testData=true must add two users, so the shop's total goes from 1 to
            // 3.
            Assert.AreEqual("2 users imported", Api.Post("api/en/users/import/2?defaultCustomerID=" + customerID + "&defaultRoleID=1&testData=true", null).Json.Value<string>());
            Assert.AreEqual(3, (int)Api.Get("api/en/users/list/" + customerID).Json["TotalItemsCount"]);
            // Permanent deletion removes the user from the list, bringing the total back to 2.
            Assert.AreEqual("true", Api.Delete("api/en/users/deleteuserpermanently/" + id).Text);
            Assert.AreEqual(2, (int)Api.Get("api/en/users/list/" + customerID).Json["TotalItemsCount"]);
        }

        /// <summary>
        /// Credits reward points once per campaign, checks the mail and the refusals, then reads
        /// the credit, balance, statement and campaign endpoints.
        /// </summary>
        [Test]
        public void RewardPointsAreCreditedOnceACampaignAndListed()
        {
            int customerID = CreateCustomer(Unique("Shop"));
            string email = Unique("reward") + "@shop.example";
            int id = CreateUser(customerID, email, "Secret7x");

            var reward = new { UserId = id, RewardPoints = 50m, CampaignId = 3, IsActive = true, IsPointAdd = true, Email = email, Desc = "Welcome" };
            Assert.AreEqual("2", Api.Post("api/en/customer/AddReward", reward).Text);
            // The captured group is the user's full name, which the mail puts before the points.
            Assert.AreEqual("Ann Berg", FromMailTo(email, @"<p>([^<]*), <b>[\d.]+</b> points"));
            // Posting the same campaign again for the same user is refused with an already-added
            // message.
            StringAssert.Contains("already Added", Api.Post("api/en/customer/AddReward", reward).Text);
            // An unknown user is refused with a message asking to retry later.
            StringAssert.Contains("try after sometime", Api.Post("api/en/customer/AddReward", new { UserId = 987654, RewardPoints = 5m, CampaignId = 4 }).Text);

            Assert.AreEqual(50m, (decimal)Api.Get("api/en/customer/RewardCredit/" + id).Json.Single()["InitialRewardPoints"]);
            Assert.AreEqual(150m, (decimal)Api.Get("api/en/customer/GetRewardPoints/" + id).Json.Single()["RewardPoints"]);
            var statement = Api.Get("api/en/customer/RewardUsed/" + id + "?pageSize=5&pageIndex=1").Json;
            Assert.AreEqual("Welcome", (string)statement["Summary"].Single()["Description"]);
            // This route is called with this exact name and must answer an empty array.
            Assert.IsEmpty(Api.Get("api/en/customer/RewardUsedss/" + id).Json);
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/customer/Campaign").Status);
        }

        /// <summary>
        /// Sets a supplier, then checks the set-up side menu reports as completed what
        /// CreateCustomer filled in and as open what it did not.
        /// </summary>
        [Test]
        public void WebshopSetUpMenuShowsWhatIsFilledIn()
        {
            int id = CreateCustomer(Unique("Shop"));
            Assert.AreEqual("true", Api.Put("api/en/customer_supplier", new { CustomerID = id, SupplierID = 5 }).Text);
            Assert.AreEqual(5, (int)Api.Get("api/en/customers/" + id).Json["SupplierID"]);

            var menu = Api.Get("api/en/customers/GetWebshopSideMenuDetails?CustomerID=" + id).Json;
            // The menu has nine sections; the shop-details section stays incomplete because no
            // logo was sent, which its Logo field also shows.
            Assert.AreEqual(9, menu.Count());
            var shop = menu.Single(m => (string)m["URL"] == "shop-details");
            Assert.AreEqual(0, (int)shop["IsCompleted"]);
            Assert.IsFalse((bool)shop["Fields"].Single(f => (string)f["FieldName"] == "Logo")["IsValidated"]);
            // Languages and payment count as completed because CreateCustomer sent two languages
            // and a payment type.
            Assert.AreEqual(1, (int)menu.Single(m => (string)m["URL"] == "languages")["IsCompleted"]);
            Assert.AreEqual(1, (int)menu.Single(m => (string)m["URL"] == "payment")["IsCompleted"]);

            // The update sends bank details, which the parent bank details endpoint must then
            // return.
            Api.Post("api/en/customers/" + id, new { Name = "Bank shop", BankName = "Nordbank", AccountNumber = "1234", Action = "update" });
            Assert.AreEqual("Nordbank", (string)Api.Get("api/en/customers/GetParentBankDetails/" + id).Json["BankName"]);
        }


        /// <summary>
        /// Signing in with the super-admin role code fails until the user joins the manager role,
        /// and then succeeds through both the POST and the GET sign-in.
        /// </summary>
        [Test]
        public void SuperAdminSignsInUnderTheirOwnAdminRole()
        {
            int customerID = CreateCustomer(Unique("Shop"));
            string email = Unique("super") + "@shop.example";
            int id = CreateUser(customerID, email, "Secret7x");
            // The manager role is created only if the existence check answers false, so the test
            // runs the same whether or not the role is already there.
            if (!Api.Get("api/en/roles?rolename=EvraFen_Manager").Json.Value<bool>())
                Api.Post("api/en/roles", new { RoleName = "EvraFen_Manager", Code = "EvraFen_Manager" });
            int roleID = (int)Api.Get("api/en/roles").Json.Single(r => (string)r["Code"] == "EvraFen_Manager")["RoleID"];

            var login = new { UserName = email, Password = "Secret7x", RoleCode = "EvraFen_SuperAdmin" };
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/users/login", login).Status);
            Api.Post("api/en/roles?userID=" + id + "&roleID=" + roleID, null);
            Assert.AreEqual(id, (int)Api.Post("api/en/users/login", login).Json["UserID"]);
            Assert.AreEqual(id, (int)Api.Get("api/en/users?username=" + email + "&password=Secret7x&RoleCode=EvraFen_SuperAdmin").Json["UserID"]);
        }


        [Test]
        public void InactiveUsersAreListedAndARejectedUserCannotSignIn()
        {
            int customerID = CreateCustomer(Unique("Shop"));
            string email = Unique("idle") + "@shop.example";
            int id = CreateUser(customerID, email, "Secret7x");
            // A new user is not yet inactive, so the widget starts at zero for this shop.
            Assert.AreEqual(0, (int)Api.Get("api/en/users/widget?customerID=" + customerID).Json["TotalItemsCount"]);
            // Setting the last activity date far in the past makes the user inactive, with more
            // than 12 months counted.
            Api.Put("api/en/users/" + id + "/LastActivityDate=2020-01-01", null);
            var idle = Api.Get("api/en/users/widget?customerID=" + customerID).Json["ItemsCollection"].Single();
            Assert.AreEqual(id, (int)idle["UserID"]);
            Assert.Greater((decimal)idle["InactiveMonths"], 12m);

            // A PUT with isDeleted true rejects the user; it answers the user, sends a rejection
            // mail and blocks sign-in.
            var rejected = Api.Put("api/en/users/" + id, new { UserName = email, Email = email, Country = "DK", DeliveryCountry = "DK", CustomerID = customerID, isDeleted = true });
            Assert.AreEqual(id, (int)rejected.Json["UserID"], rejected.Text);
            Assert.IsTrue((bool)rejected.Json["isDeleted"]);
            Assert.AreEqual("Your user request has been rejected", FromMailTo(email, "Subject: (.*rejected)"));
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/users/login", new { UserName = email, Password = "Secret7x", CustomerID = customerID, RoleCode = "User" }).Status);
            // The rejected user is counted again only when showDeletedUsers is true.
            Assert.AreEqual(1, (int)Api.Get("api/en/users/widget?customerID=" + customerID + "&showDeletedUsers=true").Json["TotalItemsCount"]);
        }

        [Test]
        public void AdminCredentialsAreRefusedByTheWebshopSignIn()
        {
            // admin user 2350 and web-shop user 2350 (seed.sql): the web-shop sign-in must not answer the user for the admin's credentials
            if (!Api.Get("api/en/roles?rolename=User").Json.Value<bool>())
                Api.Post("api/en/roles", new { RoleName = "User", Code = "User", Description = "Webshop user" });
            // The seeded shop user is given the User role, so a refusal cannot come from a missing
            // role.
            int roleID = (int)Api.Get("api/en/roles").Json.Single(r => (string)r["Code"] == "User")["RoleID"];
            Api.Post("api/en/roles?userID=2350&roleID=" + roleID, null);
            var login = Api.Post("api/en/users/login", new { UserName = "ada@admin.example", Password = "Secret7x", RoleCode = "User" });
            // The web-shop sign-in must answer 404 for the admin's address and password.
            Assert.AreEqual(HttpStatusCode.NotFound, login.Status, login.Text);
        }

        /// <summary>
        /// A folder change made for a new user must appear in today's change history with the
        /// user's name, the company from the workbook and the shop name.
        /// </summary>
        [Test]
        public void TheChangeHistoryNamesTheUserTheirCompanyAndShop()
        {
            string name = Unique("Shop");
            string email = Unique("history") + "@shop.example";
            int user = CreateUser(CreateCustomer(name), email, "Secret7x");
            // Creating the folder is the change the history query below is meant to find.
            Api.Post("api/en/folders?userID=" + user, new { UserId = user, FolderTitle = "Mugs", Type = "fav" });

            // The query filters by today's date, the folders controller and this user, so exactly
            // one entry is expected.
            var history = Api.Post("api/en/objectchangehistory", new { LogDate = DateTime.Now.ToString("yyyy-MM-dd"), Controller = "folders", UserID = user });
            var entry = history.Json["ItemsCollection"].Single();
            Assert.AreEqual(email, (string)entry["UserName"], history.Text);
            // The company name comes from cell 5 of the workbook CreateUser uploads.
            Assert.AreEqual("Berg ApS", (string)entry["UsersCompanyName"]);
            Assert.AreEqual(name, (string)entry["CustomerName"]);
        }

        /// <summary>
        /// One HttpClient serves every test; it is used for the multipart upload and the Basic-auth
        /// requests, which are sent to Api.Root directly.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        // A workbook of one sheet holding the given rows as inline strings.
        static byte[] Xlsx(params string[][] rows)
        {
            // The worksheet uses inline strings, so the package needs no shared-strings part.
            var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            for (int r = 0; r < rows.Length; r++)
            {
                // Excel rows are numbered from 1, so index 0 becomes row 1.
                sheet.Append("<row r=\"" + (r + 1) + "\">");
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // Columns 0 to 25 map to "A" to "Z" and later ones to "A" plus a letter, for
                    // example index 32 gives "AG".
                    string col = c < 26 ? ((char)('A' + c)).ToString() : "A" + (char)('A' + c - 26);
                    // A null cell is written as an empty string, so a row of nulls still gives a
                    // full row of empty cells.
                    sheet.Append("<c r=\"" + col + (r + 1) + "\" t=\"inlineStr\"><is><t>" + (rows[r][c] ?? "") + "</t></is></c>");
                }
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");
            // The five parts are the minimum package: content types, the root relation to the
            // workbook, the workbook naming one sheet, its relation to the sheet, and the sheet
            // itself.
            var parts = new[]
            {
                new[] { "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                new[] { "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                new[] { "xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Users\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>" },
                new[] { "xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                new[] { "xl/worksheets/sheet1.xml", sheet.ToString() }
            };
            // The archive is told to leave the stream open, so the stream can still be read after
            // the archive is disposed.
            using (var stream = new MemoryStream())
            {
                // Disposing the archive writes its central directory, so ToArray must run only
                // after this using ends, or the bytes would not form a complete zip.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    foreach (var part in parts)
                        using (var writer = new StreamWriter(zip.CreateEntry(part[0]).Open()))
                            writer.Write(part[1]);
                return stream.ToArray();
            }
        }

        // The first group of the pattern in the newest mail to the address that holds it (the service's pickup folder, bodies decoded).
        static string FromMailTo(string address, string pattern)
        {
            // The folder is found relative to the repository root, not the test output folder.
            var folder = new DirectoryInfo(Path.Combine(RepositoryRoot(), "003_WebService", "var", "mail"));
            // Up to 50 rounds with 100 ms pauses gives the service about five seconds to write the
            // mail.
            for (int i = 0; i < 50; i++)
            {
                // Files changed in the last 300 ms are skipped as possibly still being written;
                // the rest are read newest first, and the first mail to the address whose text
                // matches wins.
                var match = folder.GetFiles("*.eml").Where(f => f.LastWriteTimeUtc < DateTime.UtcNow.AddMilliseconds(-300)).OrderByDescending(f => f.LastWriteTimeUtc).Select(f => File.ReadAllText(f.FullName))
                    .Where(t => t.Contains("To: " + address))
                    .Select(t => t.Contains("Content-Transfer-Encoding: base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Split(t, @"\r?\n\r?\n")[1])) : t)
                    .Select(t => Regex.Match(t, pattern)).FirstOrDefault(m => m.Success);
                // FirstOrDefault on Match objects gives null when no mail matched, so null means
                // retry.
                if (match != null)
                    return match.Groups[1].Value;
                System.Threading.Thread.Sleep(100);
            }
            // Assert.Fail throws, so the return below only satisfies the compiler.
            Assert.Fail("No mail to " + address + " holding " + pattern);
            return null;
        }

        /// <summary>
        /// Starts from the test output folder and moves up one parent at a time until a folder
        /// holding 003_WebService is found.
        /// </summary>
        static string RepositoryRoot()
        {
            string root = TestContext.CurrentContext.TestDirectory;
            while (!Directory.Exists(Path.Combine(root, "003_WebService")))
                root = Path.GetDirectoryName(root);
            return root;
        }

        /// <summary>
        /// Sends the GET without the Api helpers so the Authorization header can be set or left
        /// out, and returns only the status code.
        /// </summary>
        static HttpStatusCode GetWithBasicAuth(string path, string credentials)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Api.Root + path);
            // Null credentials leave the header off, which the tests expect to give 401.
            if (credentials != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
            return Client.SendAsync(request).Result.StatusCode;
        }

        /// <summary>
        /// Creates a shop whose fields other tests depend on: the lowercased name as domain, the
        /// name plus " Ltd" as company, languages 1 and 2, payment type 3 and one theme.
        /// </summary>
        static int CreateCustomer(string name)
        {
            var created = Api.Post("api/en/customers", new
            {
                Name = name, CompanyName = name + " Ltd", DomainName = name.ToLower(), DefaultLanguageID = 1, ContactEmail = name + "@shop.example",
                Languages = new[] { new { LanguageID = 1, Position = 1 }, new { LanguageID = 2, Position = 2 } },
                PaymentTypes = new[] { new { PaymentTypeID = 3 } },
                Themes = new[] { new { Name = "default", Main = "#123456" } }
            });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // The service answers the new id as a bare JSON number.
            return (int)created.Json;
        }

        /// <summary>
        /// Posts an admin with the given address and password and fails the test unless the answer
        /// is 200 with the new id.
        /// </summary>
        static int CreateAdminUser(string email, string password)
        {
            var created = Api.Post("api/en/adminusers", new { Email = email, Password = password, Name = "Admin " + email, JobPosition = "Buyer" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            return (int)created.Json;
        }

        // A user made as the shop's bulk creation makes them (an .xlsx upload), then given a password by an admin.
        internal static int CreateUser(int customerID, string email, string password)
        {
            // The User role is created only when the existence check answers false, so repeated
            // runs do not add it twice.
            if (!Api.Get("api/en/roles?rolename=User").Json.Value<bool>())
                Api.Post("api/en/roles", new { RoleName = "User", Code = "User", Description = "Webshop user" });

            // Unset entries stay null and become empty cells; cells 0 and 1 give the name the
            // tests read back, cell 2 the address and cell 5 the company.
            var cells = new string[33];
            cells[0] = "Ann"; cells[1] = "Berg"; cells[2] = email; cells[3] = "12345678"; cells[4] = "100"; cells[5] = "Berg ApS";
            cells[9] = "Aarhus"; cells[14] = "Main street 1"; cells[17] = "8000"; cells[18] = "Y";
            using (var form = new MultipartFormDataContent())
            {
                form.Add(new StringContent(customerID.ToString()), "CustomerId");
                form.Add(new StringContent("shop"), "domain");
                // The first sheet row is 33 empty cells and the user's cells follow as row 2.
                form.Add(new ByteArrayContent(Xlsx(new string[33], cells)), "file", "users.xlsx");
                var answer = Client.PostAsync(Api.Root + "api/en/BulkCreation/BulkUserCreationV1", form).Result;
                // The response body is read only to serve as the failure message.
                Assert.AreEqual(HttpStatusCode.OK, answer.StatusCode, answer.Content.ReadAsStringAsync().Result);
            }
            // Single needs exactly one user with this address in this shop, which holds because
            // each caller makes its own shop or address.
            var user = Api.Get("api/en/users/list/" + customerID + "?email=" + email).Json["ItemsCollection"].Single();
            int userID = (int)user["UserID"];
            // Setting the password through the admin route also sends the notice mail other tests
            // look for.
            var changed = Api.Get("api/en/users/PasswordChangeByAdmin/" + userID + "/1?Password=" + password + "&Email=" + email);
            Assert.AreEqual("true", changed.Text, changed.Text);
            return userID;
        }

        /// <summary>
        /// One address is a user in two shops with different passwords, and the customerId
        /// parameter decides which shop's password is checked.
        /// </summary>
        [Test]
        public void BasicAuthenticationSignsInTheUserOfTheShopGivenWhenTheEmailIsAlsoAnotherShopsUser()
        {
            string email = Unique("twoshops") + "@shop.example";
            int first = CreateCustomer(Unique("Shop")), second = CreateCustomer(Unique("Shop"));
            CreateUser(first, email, "Secret7x");
            CreateUser(second, email, "Other7xy");
            Assert.AreEqual(HttpStatusCode.OK, GetWithBasicAuth("api/en/authenticationtest?customerId=" + first, email + ":Secret7x"));
            Assert.AreEqual(HttpStatusCode.OK, GetWithBasicAuth("api/en/authenticationtest?customerId=" + second, email + ":Other7xy"));
            // The second shop's password is refused when the first shop is named.
            Assert.AreEqual(HttpStatusCode.Unauthorized, GetWithBasicAuth("api/en/authenticationtest?customerId=" + first, email + ":Other7xy"));
        }
    }
}
