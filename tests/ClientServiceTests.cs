/*
 * Runs RestClient's user sign-in, credential lookup and upload record against the user web service
 * set up for the tests. Credentials depend on the password saved in the local configuration, so
 * the tests first create configurations with gestorDB.
 */
using System;
using System.IO;
using JalbeNix.ClientService;
using Newtonsoft.Json.Linq;
using sqlLite;
using Xunit;

namespace Backend.Tests
{
    [Collection("stand-ins")]
    public class ClientServiceTests
    {
        [Fact]
        public void CredentialsAreGivenForTheStoredPasswordOnly()
        {
            var db = new gestorDB();
            // An ID of 0 means there is no configuration for that user yet, so the user is created
            // only on the first run against this database.
            if (db.getConfiguration(StandIns.User).ID == 0)
                db.createConfiguration(StandIns.User, StandIns.Password, 7);
            var credentials = RestClient.GetAWSCredentials(StandIns.User);
            Assert.All(new[] { credentials.AwsAccessKey, credentials.AwsSecretKey, credentials.Bucketname, credentials.Uniquevalue }, Assert.NotEmpty);

            // A configuration saved with the wrong password gets null rather than credentials.
            var stranger = DataLayerTests.NewConfiguration(password: "wrong");
            Assert.Null(RestClient.GetAWSCredentials(stranger.User));
        }

        [Fact]
        public void ThePasswordIsNotSentInTheClearToAnotherMachine()
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key=\"UserServiceUrl\" value=\"http://cloudhost.example/userservice.asmx?\" /></appSettings></configuration>");
            // The second AppDomain reads a config whose UserServiceUrl is plain http on another
            // host; asking for credentials there must throw InvalidOperationException.
            var domain = AppDomain.CreateDomain("remote user service", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                Assert.Throws<InvalidOperationException>(() => domain.DoCallBack(AskForCredentials));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// A static method, so DoCallBack can run it in the other domain and the exception comes
        /// back across to Assert.Throws.
        /// </summary>
        private static void AskForCredentials()
        {
            RestClient.GetAWSCredentials(StandIns.User);
        }

        [Fact]
        public void UsersSignInWithTheirPassword()
        {
            Assert.Equal(StandIns.User, RestClient.UserAuthentication(StandIns.User, StandIns.Password).email);
            Assert.Null(RestClient.UserAuthentication(StandIns.User, "wrong"));
        }

        [Fact]
        public void AnUploadedFileIsRecordedAsJson()
        {
            var config = DataLayerTests.NewConfiguration("C:\\Sync");
            var file = DataLayerTests.NewFile(config, "a.txt", "2026-01-01");
            var record = JObject.Parse(RestClient.SaveData(file, config.User, "unique-a.txt", "S3"));
            Assert.Equal("C:\\Sync\\a.txt", (string)record["ownFolder"]);
            Assert.Equal("unique-a.txt", (string)record["uniqueFileName"]);
        }
    }
}
