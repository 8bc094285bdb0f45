/*
 * Runs the startup and license paths end to end through the real entry point, clsLicense and
 * frmApp, with test licenses built by clsTestLicense and read back through its Column method. The
 * tests cover a refused start, Login on bad keys, settings flowing from the stored JSON into the
 * key fields and back, the radio buttons enabling those fields, and the logout on close. Several
 * tests pass an async body to RunApp and await form actions such as Click inside it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using common;
using Xunit;

namespace amazonproduct.Tests
{
    /// <summary>
    /// 起動（ライセンス認証）、設定の復元・切替・保存、終了
    /// </summary>
    public class LicenseTests : clsTestApp
    {
        /// <summary>
        /// Serves as both input and expected output: the save test compares the stored column with
        /// it character for character, so key order and spacing must match what the form writes.
        /// </summary>
        private const string Setting = "{\"SpServer\":false,\"SpClient\":true,\"AccessKeyId\":\"AK1\",\"SecretAccessKey\":\"SK1\",\"ClientId\":\"CI1\",\"ClientSecret\":\"CS1\",\"Refreshtoken\":\"RT1\"}";

        [Fact]
        public void Start_RefusedLicence_ShowsMessageAndEnds()
        {
            // App.config のライセンスキーはDBにない
            RunUi(() => typeof(frmApp).Assembly.EntryPoint.Invoke(null, null));

            // Exactly one message is expected, the refusal text from Program.Main.
            Assert.Equal(new[] { "ライセンスの認証に失敗しました。\nライセンスキーをご確認ください。" }, Messages);
            // No frmApp may remain open, showing that Main returned before creating the form.
            Assert.Empty(Application.OpenForms.OfType<frmApp>());
        }

        [Fact]
        public async Task Login_RefusesUnknownAndExpiredKeys()
        {
            var expired = new clsTestLicense(Setting);
            // Sets logged_in to 0 so the final check can show that a refused Login leaves the row
            // logged out.
            expired.Sql("UPDATE license SET logged_in = 0 WHERE license_key = @key");

            var license = new clsLicense(clsTestLicense.ConnectionString);
            // A fresh GUID gives a key that no row should have.
            Assert.False(await license.Login("UNKNOWN-" + Guid.NewGuid().ToString("N")));
            Assert.False(await license.Login(expired.LicenseKey));

            // 認証できなければ何も読み込まず、ログインもしない
            Assert.Equal("", license.Sv_Setting);
            Assert.Empty(license.Sv_ApiSpApi);
            Assert.Equal(0, Convert.ToInt32(expired.Column("logged_in")));
        }

        [Fact]
        public void Shown_RestoresStoredSettings()
        {
            RunApp(new clsTestLicense(Setting), async form =>
            {
                Assert.True(Control<RadioButton>(form, "rdoSpClient").Checked);
                Assert.False(Control<RadioButton>(form, "rdoSpServer").Checked);
                Assert.Equal(new[] { "AK1", "SK1", "CI1", "CS1", "RT1" },
                    new[] { "txtSpAccessKeyId", "txtSpSecretAccessKey", "txtSpClientId", "txtSpClientSecret", "txtSpRefreshtoken" }.Select(s => Control<TextBox>(form, s).Text));
                // An enabled refresh-token box confirms that the stored own-key choice took effect
                // when the form loaded.
                Assert.True(Control<TextBox>(form, "txtSpRefreshtoken").Enabled);
                await Task.CompletedTask;
            });
        }

        [Fact]
        public void RadioSwitch_EnablesKeyFieldsOnlyForOwnKeys()
        {
            RunApp(new clsTestLicense(), async form =>
            {
                var fields = new[] { "AccessKeyId", "SecretAccessKey", "ClientId", "ClientSecret", "Refreshtoken" }
                    .SelectMany(s => new Control[] { Control<TextBox>(form, "txtSp" + s), Control<Label>(form, "lblSp" + s) }).ToList();
                // With no setting passed, all ten controls, five boxes and five labels, are
                // expected to start disabled.
                Assert.All(fields, c => Assert.False(c.Enabled));

                // Setting Checked raises CheckedChanged just as a user choice would, so the
                // handlers are exercised without a click.
                Control<RadioButton>(form, "rdoSpClient").Checked = true;
                Assert.All(fields, c => Assert.True(c.Enabled));

                Control<RadioButton>(form, "rdoSpServer").Checked = true;
                Assert.All(fields, c => Assert.False(c.Enabled));
                await Task.CompletedTask;
            });
        }

        [Fact]
        public void SaveSetting_StoresJsonAndNextStartRestoresIt()
        {
            var license = new clsTestLicense();
            RunApp(license, async form =>
            {
                // The padded " AK1 " must come back as "AK1" in the saved JSON, so saving is
                // expected to trim the key fields.
                SetOwnKeys(form, " AK1 ", "SK1", "CI1", "CS1", "RT1");
                await Click(form, "btnSettingSave");
            });
            Assert.Equal(Setting, license.Column("setting"));

            // A second run with the same key reads the saved row back, proving the JSON
            // round-trips through the database.
            RunApp(new clsTestLicense(_licensekey: license.LicenseKey), async form =>
            {
                Assert.True(Control<RadioButton>(form, "rdoSpClient").Checked);
                Assert.Equal("AK1", Control<TextBox>(form, "txtSpAccessKeyId").Text);
                await Task.CompletedTask;
            });
        }

        [Fact]
        public void Close_LogsOutAndEndsTheProgram()
        {
            var license = new clsTestLicense();
            // The row is expected to be logged in before the app runs, so the later 0 can only
            // come from closing.
            Assert.Equal(1, Convert.ToInt32(license.Column("logged_in")));

            // RunApp は Application.Exit() でメッセージループが終わるまで戻らない
            RunApp(license, form => Task.CompletedTask);

            // Closing the form must have reached clsLicense.Logout.
            Assert.Equal(0, Convert.ToInt32(license.Column("logged_in")));
        }
    }
}
