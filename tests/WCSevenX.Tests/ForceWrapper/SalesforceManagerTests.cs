using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ForceWrapper;
using Xunit;

namespace WCSevenX.Tests.ForceWrapper
{
    /// <summary>
    /// SalesforceManager signed in with a password to the client stand-in's local org, a fresh
    /// folder for each test. Only paths that raise no exception inside SalesforceManager run here:
    /// Mono, formatting such an exception's stack, reads the class's browser-login method, whose
    /// WPF Window type it lacks. It runs in the sync tests' collection, which set the same org folder.
    /// </summary>
    [Collection("MiriVio")]
    public class SalesforceManagerTests : IDisposable
    {
        private readonly string orgFolder = Path.Combine(Path.GetTempPath(), "force-" + Guid.NewGuid().ToString("N"));
        private readonly SalesforceManager manager = new SalesforceManager(null);

        public SalesforceManagerTests()
        {
            Environment.SetEnvironmentVariable("SALESFORCE_LOCAL_ORG", orgFolder);
        }

        public void Dispose()
        {
            manager.Dispose();
            Directory.Delete(orgFolder, true);
        }

        /// <summary>
        /// The password LoginAsync, found by reflection: Mono has no WPF, and a direct call makes it
        /// load the browser overload's Window type while it matches the two signatures.
        /// </summary>
        private Task<LoginResponce> LoginAsync(string username, string password, string secret)
        {
            var login = typeof(SalesforceManager).GetMethods().First(m => m.Name == "LoginAsync" && TakesStrings(m));
            return (Task<LoginResponce>)login.Invoke(manager, new object[] { username, password, secret });
        }

        private static bool TakesStrings(MethodInfo method)
        {
            try
            {
                return method.GetParameters().All(p => p.ParameterType == typeof(string));
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        private async Task SignIn()
        {
            Assert.Equal(LoginResponce.Success, await LoginAsync("ann@example.org", "pw", "token"));
        }

        [Fact]
        public async Task ContactIsCreatedReadUpdatedAndDeleted()
        {
            await SignIn();
            var contact = new ForceContact { FirstName = "Ann", LastName = "Lee", Email = "ann@example.org", Birthdate = new DateTime(1990, 5, 1) };

            var (created, id) = await manager.CreateAsync(contact);
            Assert.Equal(ForceError.OK, created);
            var (read, stored) = await manager.QueryByIDAsync<ForceContact>(id);
            Assert.Equal(ForceError.OK, read);
            Assert.True(contact.ValueEquals(stored));
            Assert.NotNull(stored.LastModifiedDate);

            stored.Title = "Buyer";
            Assert.Equal(ForceError.OK, await manager.UpdateAsync(stored));
            var (all, contacts) = await manager.GetAllAsync<ForceContact>();
            Assert.Equal(ForceError.OK, all);
            Assert.Equal("Buyer", contacts.Single().Title);
            Assert.Equal("Lee", contacts.Single().LastName);

            Assert.Equal(ForceError.OK, await manager.DeleteAsync<ForceContact>(id));
            var (gone, none) = await manager.QueryByIDAsync<ForceContact>(id);
            Assert.Equal(ForceError.OK, gone);
            Assert.Null(none);
        }

        [Fact]
        public async Task ListsHoldEveryBatchOfALargeObject()
        {
            Directory.CreateDirectory(orgFolder);
            File.WriteAllText(Path.Combine(orgFolder, "Contact.json"),
                "[" + string.Join(",", Enumerable.Range(0, 2001).Select(i => $"{{\"Id\": \"c{i}\", \"LastName\": \"Lee{i}\"}}")) + "]");
            await SignIn();

            var (all, contacts) = await manager.GetAllAsync<ForceContact>();
            Assert.Equal(ForceError.OK, all);
            Assert.Equal("Lee2000", contacts[2000].LastName);
            var (listed, ids) = await manager.GetAllContactIDTimeAsync();
            Assert.Equal(ForceError.OK, listed);
            Assert.Equal("c2000", ids[2000].Id);
        }

        [Fact]
        public async Task LookupsEscapeNamesAndCount()
        {
            await SignIn();
            await manager.CreateAsync(new ForceAccount { Name = "O'Brien \\ Sons" });
            var (_, otherId) = await manager.CreateAsync(new ForceAccount { Name = "O" });

            var (found, account) = await manager.QueryAccountNameAsync("O'Brien \\ Sons");
            Assert.Equal(ForceError.OK, found);
            Assert.Equal("O'Brien \\ Sons", account.Name);
            Assert.Equal((ForceError.OK, 2), await manager.GetCountAsync<ForceAccount>());
            var (timed, times) = await manager.QueryUpdateTimeAsync<ForceAccount>(otherId);
            Assert.Equal(ForceError.OK, timed);
            Assert.Null(times.Name);
            Assert.NotNull(times.CreatedDate);
        }

        [Fact]
        public async Task UserInfoAndOrgChecks()
        {
            await SignIn();
            var (info, user) = await manager.GetUserInfoOnlyAsync();
            Assert.Equal(ForceError.OK, info);
            Assert.Equal("ann@example.org", user.preferred_username);
            Assert.Equal((ForceError.OK, true), await manager.GetApiAvailabilityAsync());
            var (limits, limit) = await manager.GetApiLimitAsync();
            Assert.Equal(ForceError.OK, limits);
            Assert.True(limit.DailyApiRequests.Remaining < limit.DailyApiRequests.Max);
        }

        [Fact]
        public async Task FieldChecksReportMissingAndReadOnlyFields()
        {
            Directory.CreateDirectory(orgFolder);
            File.WriteAllText(Path.Combine(orgFolder, "schema.json"),
                "{\"Account\": {\"Id\": \"r\"}, \"Contact\": {\"Id\": \"r\", \"LastName\": \"r\", \"Title\": \"rw\", \"Fax__c\": \"rw\"}}");
            await SignIn();

            Assert.Equal((ForceError.OK, SupportedObject.Account | SupportedObject.Contact), await manager.GetSupportedObjectsAsync());
            var (checkedFields, missing, readOnly) = await manager.CheckFieldsAsync<ForceContact>();
            Assert.Equal(ForceError.OK, checkedFields);
            Assert.Contains("FirstName", missing);
            Assert.DoesNotContain("Title", missing);
            Assert.Equal(new[] { "LastName" }, readOnly);
            Assert.Equal(new[] { "Fax__c" }, (await manager.GetFieldNamesAsync<ForceContact>()).Item2);
        }
    }
}
