/*
 * Opens the cloud-linking dialog for a new configuration and checks its buttons and labels against
 * the tokens gestorDB holds for it. One test saves a token before showing the form; the other
 * clicks a link button and reads the saved token back. xUnit builds a new instance per test, so
 * each test has its own configuration and sees only its own tokens.
 */
using System.Windows.Forms;
using jalbeNix;
using sqlLite;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The desktop app's dialog, shown as the app shows it (under Xvfb here).
    /// </summary>
    public class ChoiceCloudTests
    {
        private readonly gestorDB _Db = new gestorDB();
        private readonly ConfigurationClass _Client = DataLayerTests.NewConfiguration();

        private static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void LinkedProvidersAreShownLinkedAndProfessionalOnesStayDisabled()
        {
            // The token goes in before Show, so the linked state checked below reflects what the
            // form reads from the database when it appears.
            _Db.saveToken("token", _Client.ID, "DropBox");
            using (var form = new ChoiceCloud { idClient = _Client.ID })
            {
                form.Show();
                Assert.False(Find(form, "btnDropBox").Enabled);
                Assert.True(Find(form, "lblDropBox").Visible);
                Assert.True(Find(form, "btnOneDrive").Enabled);
                Assert.False(Find(form, "lblOneDrive").Visible);
                Assert.False(Find(form, "btnAzure").Enabled);
                Assert.False(Find(form, "btnAmazon").Enabled);
            }
        }

        [Fact]
        public void ALinkSavesTheProvidersTokenForTheClient()
        {
            using (var form = new ChoiceCloud { idClient = _Client.ID })
            {
                form.Show();
                ((Button)Find(form, "btnDropBox")).PerformClick();
                Assert.StartsWith("dropbox-", _Db.getClouds(_Client.ID)["DropBox"]);
                Assert.False(Find(form, "btnDropBox").Enabled);
                Assert.True(Find(form, "lblDropBox").Visible);
            }
        }
    }
}
