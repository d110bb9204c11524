/*
 * Tests the scale program's connection settings, log writing, command and parameter tables, and
 * tray login. Each test works through helper or a FormDriver that runs form methods by name
 * against the KANTAR test database. Settings gives FormDriver an empty run code and the serial
 * SERIAL-A, which CheckEmirler and SaveKntParams compare against.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dapper;
using KantarWinService.models.kantar;
using KantarWinService.Tools;
using Xunit;

namespace KantarWinService.Tests
{
    public class DatabaseTests
    {
        private static object Settings() => new { runfirmaKodu1 = "", diskvolumeinteger = "SERIAL-A" };

        [Fact]
        public void ConnectionComesFromRegistryAndUdl()
        {
            // Prepares the test database and its connection setup before LoadSettings reads it.
            TestEnv.Database();
            var model = new helper().LoadSettings("KantarBaglan");
            // The server is the host and port joined by a comma, the form SqlClient accepts.
            Assert.Equal("127.0.0.1," + TestEnv.SqlPort, model.txtSunucuAdi);
            Assert.Equal("KANTAR", model.txtVeritabaniAdi);
            Assert.Equal(TestEnv.SqlUser, model.txtUserName);
            Assert.False(model.txtSifresiz);
            using (var conn = TestEnv.Kantar())
                Assert.Equal(1, conn.ExecuteScalar<int>("SELECT 1"));
            // The second connection name points at the partner database.
            Assert.Equal("AKILLI", new helper().LoadSettings("KantarEkBaglan").txtVeritabaniAdi);
        }

        [Fact]
        public void UdlWithoutUserUsesIntegratedSecurity()
        {
            TestEnv.Database();
            string folder = Path.Combine(TestEnv.Work, "kantarprg-sspi");
            try
            {
                // Reruns the setup script into a separate folder with an empty user and password,
                // so the stored connection has no credentials.
                TestEnv.Run("bash", $"\"{TestEnv.Sh("kantarprg/kantarprg.sh")}\" \"{folder}\" {TestEnv.SqlPort} \"\" \"\" KANTAR AKILLI");
                var model = new helper().LoadSettings("KantarBaglan");
                // Without a user, the model switches to integrated security and leaves User ID out
                // of the string.
                Assert.True(model.txtSifresiz);
                Assert.Contains("Integrated Security=True", model.connectionString);
                Assert.DoesNotContain("User ID", model.connectionString);
            }
            finally
            {
                // Restores the setup with credentials in the normal folder so later tests connect
                // as before.
                TestEnv.Run("bash", $"\"{TestEnv.Sh("kantarprg/kantarprg.sh")}\" \"{Path.Combine(TestEnv.Work, "kantarprg")}\" {TestEnv.SqlPort} {TestEnv.SqlUser} {TestEnv.SqlPassword} KANTAR AKILLI");
            }
        }

        [Fact]
        public void MemoYazStoresLogRow()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                // The message goes to HATA, the detail to JSN and the decimal to CIKIS_ANAH. The
                // message also reaches the form log.
                f.Call("MemoYaz", "deneme kaydı", "ayrıntı", true, false, null, 0, 1234m);
                var row = conn.QueryFirstOrDefault("SELECT HATA, JSN, CIKIS_ANAH FROM KNT_LOGO_HATA_LOG WHERE HATA='deneme kaydı'");
                Assert.NotNull(row);
                Assert.Equal("ayrıntı", (string)row.JSN);
                Assert.Equal(1234, Convert.ToInt32(row.CIKIS_ANAH));
                Assert.Contains("deneme kaydı", f.Log);
            }
        }

        [Fact]
        public void CheckEmirlerMarksOnlyThisMachinesRows()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                conn.Execute("DELETE FROM quaberenEmirler");
                // Two rows carry this machine's serial and one carries another serial.
                conn.Execute("INSERT INTO quaberenEmirler (serial_id, durum) VALUES ('SERIAL-A', 0), ('SERIAL-A', 0), ('SERIAL-B', 0)");
                f.Call("CheckEmirler");
                // Only rows whose serial_id equals the configured serial get durum 1. Ordering by
                // id relies on ids rising in insert order.
                Assert.Equal(new[] { "SERIAL-A:1", "SERIAL-A:1", "SERIAL-B:0" },
                    conn.Query<string>("SELECT serial_id + ':' + CAST(durum AS varchar(5)) FROM quaberenEmirler ORDER BY id").ToArray());
            }
        }

        [Fact]
        public void TrayDoubleClickLetsOnlyBasfUserIn()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                conn.Execute("DELETE FROM KNT_BASF");
                // KODU acts as the password for the user named in ADI, and the second user is
                // marked deleted.
                conn.Execute("INSERT INTO KNT_BASF (KODU, ADI, DELETED) VALUES ('4711', 'operator', 0), ('999', 'silinen', 1)");
                f.Form.Show();
                // A wrong password and a deleted user are both refused, and only the live pair
                // opens the main window.
                Assert.False(Login(f, "operator", "1234"));
                Assert.False(Login(f, "silinen", "999"));
                Assert.True(Login(f, "operator", "4711"));
                // A successful login records datelogin as a time later than midnight today.
                Assert.True(f.Get<DateTime>("datelogin") > DateTime.Today);
            }
        }

        /// <summary>Double-clicks the tray icon and answers the login form; true when the main window is shown.</summary>
        private static bool Login(FormDriver f, string user, string password)
        {
            // A WinForms timer ticks on the UI thread, so it keeps firing while the login form's
            // modal loop holds the double-click handler.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // Other modal forms, such as a message after a refused login, are closed first,
                // one per tick.
                foreach (var box in Application.OpenForms.OfType<Form>().Where(x => x.Modal && !(x is FormLogin)).ToList()) { box.Close(); return; }
                var login = Application.OpenForms.OfType<FormLogin>().FirstOrDefault();
                if (login == null) return;
                var name = login.Controls.Find("txtKullanici", false)[0];
                // A refused pair leaves the form open after its message: close it as a user would.
                if (name.Text == user) { login.Close(); return; }
                name.Text = user;
                login.Controls.Find("txtSifre", false)[0].Text = password;
                // BeginInvoke defers the click until the tick handler returns, so the login's own
                // work does not run inside the tick.
                login.BeginInvoke((Action)((Button)login.Controls.Find("btnTamam", false)[0]).PerformClick);
            };
            timer.Start();
            f.Call("notifyIconPrint_DoubleClick", null, EventArgs.Empty);
            // The timer is stopped once the handler returns, so no tick acts on a later login.
            timer.Stop();
            return f.Form.Visible;
        }

        [Fact]
        public void SaveKntParamsInsertsOnceThenUpdates()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                conn.Execute("DELETE FROM KNT_PARAMS");
                // Both calls share grup and ack1, so the second finds the first row and updates
                // ack2 instead of inserting a new row.
                f.Call("SaveKntParams", new knt_params { grup = "test", ack1 = "k1", ack2 = "ilk", serial_id = "" }, null);
                f.Call("SaveKntParams", new knt_params { grup = "test", ack1 = "k1", ack2 = "ikinci", durum = 1, serial_id = "" }, null);
                var rows = conn.Query("SELECT ack2, serial_id FROM KNT_PARAMS").ToList();
                Assert.Single(rows);
                Assert.Equal("ikinci", (string)rows[0].ack2);
                // An empty serial_id is filled from the configured serial.
                Assert.Equal("SERIAL-A", (string)rows[0].serial_id);
            }
        }
    }
}
