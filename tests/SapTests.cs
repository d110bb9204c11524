/*
 * Exercises MoniSapCreateDelivery, MoniSapGetOrders and GetInfo with run code monisap_gratis
 * against the SapService stub. Over HTTPS the stub uses sap.pfx; the plain-HTTP instance gets "-"
 * instead. Each instance starts at most once, guarded by its flag. Tests seed KNT_CIKIS and
 * QUABEREN_SozlesmeHareket, run the jobs on a joined thread through Run, and check HES, ONAYLAYAN,
 * FISREF, the contract rows and the log. CreateDeliveryRefusesBlankIdOrOrdernumber calls
 * helper.CreateDelivery directly, without a form.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Dapper;
using KantarWinService.ServiceReferenceGratis;
using KantarWinService.Tools;
using Xunit;

namespace KantarWinService.Tests
{
    /// <summary>SAP deliveries and the order pull (run code monisap_gratis) against the SAP stand-in.</summary>
    public class SapTests
    {
        /// <summary>
        /// Offsets 43 and 44 keep the HTTPS and HTTP instances on separate ports.
        /// </summary>
        private static readonly int Port = TestEnv.PortBase + 43, HttpPort = TestEnv.PortBase + 44;
        private static bool sapUp, httpUp;
        /// <summary>
        /// Order1 is linked to contract S2024-001 before deliveries are sent. Order2 is
        /// pre-inserted in the order-pull test and must keep its row after the pull.
        /// </summary>
        private const string Order1 = "6f1c2a40-1b7e-4c33-9d2a-0a1e5c7b9001", Order2 = "6f1c2a40-1b7e-4c33-9d2a-0a1e5c7b9002";

        /// <summary>
        /// http picks the plain-HTTP URL and starts that instance. The user and password match the
        /// arguments both instances were started with.
        /// </summary>
        private static object Settings(bool http = false)
        {
            string dir = Path.Combine(TestEnv.Root, "stubs", "SapService");
            if (!sapUp)
            {
                TestEnv.StartStub("SapService", "SapService", Port, $"{Port} sapuser sappass \"{Path.Combine(dir, "bin", "sap.pfx")}\" \"{Path.Combine(dir, "orders.json")}\"");
                sapUp = true;
            }
            if (http && !httpUp)
            {
                TestEnv.StartStub("SapService", "SapService", HttpPort, $"{HttpPort} sapuser sappass - \"{Path.Combine(dir, "orders.json")}\"");
                httpUp = true;
            }
            return new
            {
                runfirmaKodu1 = "monisap_gratis", diskvolumeinteger = "SAP-TEST", clientsusername = "sapuser", clientspassword = "sappass",
                clientsurl = http ? $"http://127.0.0.1:{HttpPort}/sap/bc/srt/rfc/sap/zkantar_ws_main" : $"https://127.0.0.1:{Port}/sap/bc/srt/rfc/sap/zkantar_ws_main"
            };
        }

        /// <summary>Runs a job on its own thread and waits for it, as RunProcess does.</summary>
        private static void Run(FormDriver f, string job)
        {
            // Same as DbaTests.Job, but the caller owns the driver, so one form can run several
            // passes.
            var th = new Thread(() => f.Call(job));
            th.Start();
            th.Join();
        }

        [Fact]
        public void DeliveryPassNumbersClosesAndKeepsRefusedRows()
        {
            // Eight hex characters from a new Guid make the MAK unique per run; bad appends "X" so
            // the refused row has its own MAK for the log check.
            string mak = "F" + Guid.NewGuid().ToString("N").Substring(0, 8), bad = mak + "X";
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                conn.Execute("DELETE FROM KNT_CIKIS");
                conn.Execute("DELETE FROM QUABEREN_SozlesmeHareket");
                conn.Execute("INSERT INTO QUABEREN_SozlesmeHareket (sozno, guid) VALUES ('S2024-001', @o)", new { o = Order1 });
                // The template gives each row a 10000/34000 weighing with net 24000, a contract
                // number in ACK and a GUID the assertions key on.
                string insert = "INSERT INTO KNT_CIKIS (MAK, PLK, SAAT2, CINS, MUS, KODU1, KODU2, ACK, TART1, TART2, NET, GUID, HES) " +
                    "VALUES (@mak, '01ABC123', '08:30:00', 'KARPUZ', 'ADA TARIM LTD', 'K002', '1000123', @ack, 10000, 34000, 24000, @guid, 0)";
                conn.Execute(insert, new { mak, ack = "S2024-001", guid = mak + "-new" });
                conn.Execute(insert, new { mak, ack = "S2024-001", guid = mak + "-again" });   // same slip: SAP answers W, no number
                conn.Execute(insert, new { mak = bad, ack = "NO-CONTRACT", guid = mak + "-bad" }); // no order: SAP answers E

                // As at program start: the first pass comes five seconds after Use_Notify, and a
                // call before that neither sends nor blocks the later pass.
                f.Form.Show();
                // The form timer is stopped, so only the explicit Run calls start passes.
                f.Get<System.Windows.Forms.Timer>("timerPrint").Stop();
                Run(f, "MoniSapCreateDelivery");
                Assert.Contains("MoniSapCreateDelivery çalışıyor..returned", f.Log);
                // The early pass returns without sending, so no row is closed yet.
                Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM KNT_CIKIS WHERE HES=1"));

                // Setting dateCreateDelivery one second in the past makes the next pass due.
                f.Set("dateCreateDelivery", DateTime.Now.AddSeconds(-1));
                Run(f, "MoniSapCreateDelivery");
                // Rows are keyed by GUID, and each GUID suffix names one case.
                var rows = conn.Query("SELECT GUID, HES, ONAYLAYAN, FISREF FROM KNT_CIKIS").ToDictionary(r => (string)r.GUID);
                Assert.Equal(1, (int)rows[mak + "-new"].HES);
                // A successful delivery stores a positive number with no leading zero in ONAYLAYAN
                // and the same value in FISREF.
                Assert.Matches("^[1-9][0-9]*$", (string)rows[mak + "-new"].ONAYLAYAN);
                Assert.Equal((string)rows[mak + "-new"].ONAYLAYAN, ((int)rows[mak + "-new"].FISREF).ToString());
                Assert.Equal(1, (int)rows[mak + "-again"].HES);
                Assert.Equal("", (string)rows[mak + "-again"].ONAYLAYAN);
                // A W answer closes the row (HES 1) but leaves ONAYLAYAN empty and FISREF 0.
                Assert.Equal(0, (int)rows[mak + "-again"].FISREF);
                Assert.Equal(0, (int)rows[mak + "-bad"].HES);
                // An E answer keeps HES 0, so the row is retried, and logs the MAK with the error
                // text.
                Assert.Contains("MAK:[" + bad + "]  hata:Sipariş", f.Log);
                Assert.Contains("MoniSapCreateDelivery bitti", f.Log);

                // The next pass waits six minutes.
                f.Get<System.Windows.Forms.TextBox>("labelMessage").Clear();
                Run(f, "MoniSapCreateDelivery");
                Assert.Contains("returned", f.Log);
                Assert.DoesNotContain("başladı", f.Log);
            }
        }

        [Fact]
        public void PlainHttpUrlSendsDeliveryAndPullsOrders()
        {
            string mak = "H" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings(true)))
            {
                conn.Execute("DELETE FROM KNT_CIKIS; DELETE FROM QUABEREN_SozlesmeHareket");
                conn.Execute("INSERT INTO QUABEREN_SozlesmeHareket (sozno, guid) VALUES ('S2024-001', @o)", new { o = Order1 });
                conn.Execute("INSERT INTO KNT_CIKIS (MAK, PLK, SAAT2, CINS, MUS, KODU1, KODU2, ACK, TART1, TART2, NET, GUID, HES) " +
                    "VALUES (@mak, '01ABC123', '08:30:00', 'KARPUZ', 'ADA TARIM LTD', 'K002', '1000123', 'S2024-001', 10000, 34000, 24000, @mak, 0)", new { mak });
                f.Form.Show();
                f.Get<System.Windows.Forms.Timer>("timerPrint").Stop();
                // The pass is made due at once, as in the HTTPS test.
                f.Set("dateCreateDelivery", DateTime.Now.AddSeconds(-1));
                Run(f, "MoniSapCreateDelivery");
                Assert.Equal(1, conn.ExecuteScalar<int>("SELECT HES FROM KNT_CIKIS WHERE GUID=@mak", new { mak }));
                // After the plain-HTTP pass, the contract table holds four rows: the seeded
                // S2024-001 plus the pulled orders.
                Assert.Equal(4, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM QUABEREN_SozlesmeHareket"));
            }
        }

        [Fact]
        public void OrderPullInsertsWindowThenGetInfoUpdates()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                conn.Execute("DELETE FROM QUABEREN_SozlesmeHareket");
                // @@IDENTITY returns the new row's id, used to check that the pull updates this
                // row instead of replacing it.
                int old = conn.ExecuteScalar<int>("INSERT INTO QUABEREN_SozlesmeHareket (sozno, guid, plaka, netkg) VALUES ('S2024-002', @o, 'ESKI', 1); SELECT @@IDENTITY", new { o = Order2 });
                Run(f, "MoniSapGetOrders");
                var first = conn.Query("SELECT id, sozno, guid, plaka, mus, netkg FROM QUABEREN_SozlesmeHareket ORDER BY sozno").ToList();
                // The pull asks for 2024-01-01 .. 2025-01-31: S2025-002 (2025-03-25) stays out.
                Assert.Equal(new[] { "S2024-001", "S2024-002", "S2024-003", "S2025-001" }, first.Select(r => (string)r.sozno).ToArray());
                var updated = first.Single(r => (string)r.sozno == "S2024-002");
                // The existing row keeps its id and guid while the pull overwrites its plate,
                // customer and net weight.
                Assert.Equal(old, (int)updated.id);
                Assert.Equal(Order2, (string)updated.guid);
                Assert.Equal("34KLM456", (string)updated.plaka);
                Assert.Equal("DOĞU GIDA A.Ş.", (string)updated.mus);
                Assert.Equal(18500m, (decimal)updated.netkg);

                // Every plate is overwritten so the next check can see GetInfo pull again.
                conn.Execute("UPDATE QUABEREN_SozlesmeHareket SET plaka='DEGISTI'");
                Run(f, "GetInfo");
                var second = conn.Query("SELECT id, plaka FROM QUABEREN_SozlesmeHareket ORDER BY sozno").ToList();
                // GetInfo updates the same rows in place: the ids match the first pull and no
                // plate remains "DEGISTI".
                Assert.Equal(first.Select(r => (int)r.id), second.Select(r => (int)r.id));
                Assert.DoesNotContain(second, r => (string)r.plaka == "DEGISTI");
            }
        }

        [Fact]
        public void CreateDeliveryRefusesBlankIdOrOrdernumber()
        {
            using (var conn = TestEnv.Kantar())
            {
                conn.Execute("DELETE FROM QUABEREN_SozlesmeHareket");
                // An Id of whitespace only is refused with 0.
                Assert.Equal(0, new helper().CreateDelivery(new ZkantarSGetOrders { Id = "  ", Ordernumber = Order1, Trucknumber = "01ABC123" }, conn));
                // An Ordernumber of whitespace only is refused in the same way.
                Assert.Equal(0, new helper().CreateDelivery(new ZkantarSGetOrders { Id = "S2024-001", Ordernumber = " ", Trucknumber = "01ABC123" }, conn));
                // Neither refused call inserts a contract row.
                Assert.Equal(0, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM QUABEREN_SozlesmeHareket"));
            }
        }
    }
}
