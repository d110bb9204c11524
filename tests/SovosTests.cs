using System;
using System.IO;
using System.Linq;
using Dapper;
using Xunit;

namespace KantarWinService.Tests
{
    /// <summary>Run code sovosforiba13: the e-despatch send and the registration query against stubs/SovosService.</summary>
    public class SovosTests
    {
        private static readonly int Port = TestEnv.PortBase + 6;
        private static readonly string Folder = Path.Combine(TestEnv.Work, "sovos");
        private static bool stubUp;

        private static void Stub()
        {
            // Later calls return at once; the running stub keeps the registered list it was given
            // at start.
            if (stubUp) return;
            Directory.CreateDirectory(Folder);
            // Overwrites the copy in the work folder, so the stub reads the list from the run's
            // own folder.
            File.Copy(Path.Combine(TestEnv.Root, "stubs", "SovosService", "registered.txt"), Path.Combine(Folder, "registered.txt"), true);
            // Arguments are port, user, password, sender VKN and list path; they match the
            // defaults Settings gives the form.
            TestEnv.StartStub("SovosService", "SovosStub", Port, $"{Port} kantar gizli 9999999999 \"{Path.Combine(Folder, "registered.txt")}\"");
            stubUp = true;
        }

        /// <summary>
        /// With port left at 0 the URL points at the stub; any other port sends the form elsewhere,
        /// as FaultsLeaveWeighingUnsent does with PortBase + 7.
        /// </summary>
        private static object Settings(string password = "gizli", int port = 0) => new
        {
            runfirmaKodu1 = "sovosforiba13", diskvolumeinteger = "SOVOS",
            clientsurl = $"http://127.0.0.1:{(port == 0 ? Port : port)}/DespatchService", clientsusername = "kantar", clientspassword = password,
            specialcode1 = "9999999999", specialcode2 = "urn:mail:defaultgb@kantar.com.tr", specialcode3 = "urn:mail:defaultpk@alici.com.tr",
            specialcode4 = "KANTAR MADENCILIK A.S.", specialcode5 = "Sanayi Cad. 5", specialcode6 = "Merkez VD", specialcode7 = "Türkiye",
            specialcode15 = "6", specialcode19 = "Ali", specialcode20 = "Veli",
            dba_pdf_konum = Path.Combine(Folder, "pdf"), jsondisk = "1", logfolder = Path.Combine(Folder, "json")
        };

        /// <summary>Empties the tables and adds one weighing per (plate, customer VKN, driver TCKN); returns their guids.</summary>
        private static string[] Weighings(params (string plk, string vkn, string tckn)[] rows)
        {
            // Ensures the stub is up before any test seeds data.
            Stub();
            using (var conn = TestEnv.Kantar())
            {
                // Clears all four tables, so rows from an earlier test cannot be sent, counted or
                // logged again.
                conn.Execute("DELETE FROM KNT_CIKIS; DELETE FROM KNT_FIRMA; DELETE FROM KNT_eMakeDispatch; DELETE FROM KNT_LOGO_HATA_LOG");
                return rows.Select((r, i) =>
                {
                    // Row index i gives customer code C0, C1… and machine M0, M1…; the JSON file
                    // name later uses the M0 value.
                    string guid = Guid.NewGuid().ToString(), kod = "C" + i;
                    conn.Execute("INSERT INTO KNT_FIRMA (KOD, ACK, VERGINO, VERGIDAIRE, ADR1, IL, ILGILI) VALUES (@kod, @ack, @vkn, 'Kadikoy VD', 'Liman Yolu 1', '34', 'Ayse Kaya')",
                        new { kod, ack = "MUSTERI " + i, r.vkn });
                    // HES 0 marks the weighing unsent, GIT carries the driver TCKN and KODU2 ties
                    // it to the customer inserted above.
                    conn.Execute("INSERT INTO KNT_CIKIS (MAK, PLK, CINS, GEL, GIT, KODU, KODU1, KODU2, KASA, NET, HES, GUID, PLKDORSE) VALUES (@mak, @plk, 'KUM', 'Mehmet Can Demir', @tckn, 'SATIS', 'M01', @kod, 'K1', 24500, 0, @guid, '')",
                        new { mak = "M" + i, r.plk, r.tckn, kod, guid });
                    // ToArray runs every insert before the connection is disposed; a lazy Select
                    // would run after the using block ended.
                    return guid;
                }).ToArray();
            }
        }

        /// <summary>
        /// QueryFirst throws if the guid has no row.
        /// </summary>
        private static dynamic Row(System.Data.IDbConnection conn, string guid) => conn.QueryFirst("SELECT * FROM KNT_CIKIS WHERE GUID=@guid", new { guid });

        /// <summary>
        /// Gives an empty string when no HATA row exists, so an exact Equal can test the whole
        /// error text.
        /// </summary>
        private static string Errors(System.Data.IDbConnection conn) => string.Join("\n", conn.Query<string>("SELECT JSN FROM KNT_LOGO_HATA_LOG WHERE HATA LIKE 'HATA%'"));

        /// <summary>Test button: the registered customer's weighing is sent and recorded, the unregistered one is refused and stays.</summary>
        [Fact]
        public void TestButtonSendsRegisteredAndKeepsRefused()
        {
            // Same plate prefix and driver for both rows; only the customer VKN differs, and the
            // assertions expect 1111111111 accepted and 5555555555 refused.
            var g = Weighings(("06SV001", "1111111111", "12345678901"), ("06SV002", "5555555555", "12345678901"));
            Directory.CreateDirectory(Path.Combine(Folder, "json"));
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                f.Call("btnTestYap_Click", null, EventArgs.Empty);
                // The print timer is stopped right after the button, so the wait below sees only
                // the button's pass.
                f.Get<System.Windows.Forms.Timer>("timerPrint").Stop();
                // On failure the form log is shown as the message.
                Assert.True(f.WaitFor(() => f.Log.Contains("SovosForiba13 bitti"), 60), f.Log);

                var sent = Row(conn, g[0]);
                Assert.True(1 == (int)sent.HES, f.Log + Errors(conn));
                string no = sent.EIRSALIYE_NO, env = sent.ONAYLAYAN;
                Assert.Matches("^IRS[0-9]{13}$", no);
                // The weighing guid lands in ONAYACK and ACK13, the envelope id from ONAYLAYAN in
                // ACK14, and ACK15 copies DEPOACK.
                Assert.Equal(new[] { g[0], g[0], env, sent.DEPOACK }, new string[] { sent.ONAYACK, sent.ACK13, sent.ACK14, sent.ACK15 });
                Assert.True(Guid.TryParse(env, out _) && env != g[0] && sent.DEPOACK != "", env);
                var dispatch = conn.QuerySingle("SELECT * FROM KNT_eMakeDispatch");
                Assert.Equal(no, (string)dispatch.eirsaliye_numarasi);
                // The dispatch row refers back to the weighing through its ANAH.
                Assert.Equal((decimal)sent.ANAH, (decimal)dispatch.cikis_anah);
                Assert.Equal("1111111111", (string)dispatch.musteri_vergi_numarasi);
                Assert.Equal(24500m, (decimal)dispatch.miktar);
                // The PDF is named plate, underscore, weighing guid.
                string pdf = File.ReadAllText(Path.Combine(Folder, "pdf", "06SV001_" + g[0] + ".pdf"));
                Assert.StartsWith("%PDF", pdf);
                Assert.Contains("e-Irsaliye " + no, pdf);

                var refused = Row(conn, g[1]);
                Assert.Equal(0, (int)refused.HES);
                Assert.Equal("", (string)refused.EIRSALIYE_NO);
                // The refusal message names the refused VKN.
                Assert.Contains("Alıcı 5555555555 e-irsaliye kayıtlı kullanıcısı değil", Errors(conn));

                // jsondisk = 1: logfolder\MAK_ANAH.txt holds the request without the password.
                string json = File.ReadAllText(Path.Combine(Folder, "json", $"M0_{sent.ANAH}.txt"));
                // The password is written as *** and the literal gizli must not appear anywhere in
                // the file.
                Assert.Contains("\"_sifre\":\"***\"", json);
                Assert.Contains(g[0], json);
                Assert.DoesNotContain("gizli", json);
            }
        }

        /// <summary>A refused login (fault detail) and a service that does not answer (full error text logged) leave the
        /// weighing unsent, unfiled and due again. Run on the form's thread, as the menu item is.</summary>
        [Fact]
        public void FaultsLeaveWeighingUnsent()
        {
            var g = Weighings(("06SV003", "1111111111", "12345678901"));
            using (var conn = TestEnv.Kantar())
            {
                // A wrong password; the form is disposed right after the single call.
                using (var f = new FormDriver(Settings("yanlis"))) f.Call("Sovosforiba_Eirsaliye_Gonder");
                // Exact match, including the trailing space after the fault detail.
                Assert.Equal("Error:Kullanıcı adı veya şifre hatalı ", Errors(conn));
                // Cleared so the next check sees only the second failure's row.
                conn.Execute("DELETE FROM KNT_LOGO_HATA_LOG");
                using (var f = new FormDriver(Settings(port: TestEnv.PortBase + 7)))
                {
                    f.Call("Sovosforiba_Eirsaliye_Gonder");
                    Assert.Contains("System.ServiceModel.EndpointNotFoundException", f.Log);
                    Assert.StartsWith("Error:", Errors(conn));
                }
                // After both failures the weighing is still HES 0, with no dispatch row and no
                // PDF, so a later pass picks it up again.
                Assert.Equal(0, (int)Row(conn, g[0]).HES);
                Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM KNT_eMakeDispatch"));
                Assert.False(File.Exists(Path.Combine(Folder, "pdf", "06SV003_" + g[0] + ".pdf")));
            }
        }

        /// <summary>Empty connection settings stop each weighing before any call (CheckConnParamException, all four named).</summary>
        [Fact]
        public void EmptySettingsAreReportedPerWeighing()
        {
            var g = Weighings(("06SV004", "1111111111", "12345678901"));
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(new { runfirmaKodu2 = "sovosforiba13" }))
            {
                f.Call("Sovosforiba_Eirsaliye_Gonder");
                Assert.Equal(0, (int)Row(conn, g[0]).HES);
                // All four missing settings are named in one message.
                Assert.Equal("Error:E-irsaliye bağlantı bilgisi eksik: URL, kullanıcı, şifre, VKN ", Errors(conn));
            }
        }

        /// <summary>Tray menu: each registered customer's answer is logged, an unregistered one gives no line; nothing is sent.</summary>
        [Fact]
        public void MenuQueriesRegistration()
        {
            // Three customers, the third with an 11-digit number like a TCKN.
            var g = Weighings(("06SV005", "1111111111", "12345678901"), ("06SV006", "5555555555", "12345678901"), ("06SV007", "12345678901", "12345678901"));
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                // PerformClick runs the handler on the calling thread, so the log is read without
                // waiting.
                f.Get<System.Windows.Forms.ToolStripMenuItem>("mukellefSorgulaToolStripMenuItem").PerformClick();
                Assert.Contains("SovosForiba13 bitti", f.Log);
                // Exactly two of the three answers are logged as processed.
                Assert.True(2 == f.Log.Split('\n').Count(l => l.Contains("Irsaliye Plaka: işlendi")), f.Log);
                Assert.DoesNotContain("HATA", f.Log);
                // Querying registration must not mark any weighing as sent.
                Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM KNT_CIKIS WHERE HES<>0"));
            }
        }
    }
}
