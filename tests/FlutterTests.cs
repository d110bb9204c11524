/*
 * Tests the two mobile-feed jobs by calling them directly on MainForm through FormDriver against
 * the MobileBackend stub. That stub is started once with Firma and writes each accepted post as a
 * JSON file into Folder. Rows seeds the quaberen tables and Durum reads their durum flags back.
 * The tests take the last file by name order as the post just made. Driver passes a guidstr, so
 * using Firma is accepted and any other value is refused.
 */
using System;
using System.IO;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace KantarWinService.Tests
{
    /// <summary>The mobile feed (wwFlutterMobil, wwFlutterMobilKg) against the mobile back end's stand-in.</summary>
    public class FlutterTests
    {
        /// <summary>
        /// Firma is both the firm the stub accepts and the guidstr the form sends. Serial becomes
        /// the diskvolumeinteger and must come back as serial_id in the post.
        /// </summary>
        private const string Firma = "TFLUT-FIRMA", Serial = "TFLUT-SERIAL";
        private static readonly int Port = TestEnv.PortBase + 4;
        private static readonly string Folder = Path.Combine(TestEnv.Work, "flutter");
        private static bool up;

        private static FormDriver Driver(string guidstr)
        {
            TestEnv.Database();
            // TestEnv.Database runs on every call, but the stub starts only once per process.
            if (!up) { TestEnv.StartStub("MobileBackend", "MobileBackend", Port, $"{Port} \"{Folder}\" {Firma}"); up = true; }
            return new FormDriver(new { runfirmaKodu1 = "", diskvolumeinteger = Serial, guidstr, wwflutter_url = $"http://127.0.0.1:{Port}/api/flutter" });
        }

        private static string[] Posts() => Directory.GetFiles(Folder, "*.json").OrderBy(x => x).ToArray();

        private static void Rows(System.Data.SqlClient.SqlConnection conn)
        {
            // Everything is cleared first, so the counts and orders asserted below depend only on
            // these rows.
            conn.Execute("DELETE FROM quaberenBaslik; DELETE FROM quaberenFirma; DELETE FROM quaberenArac; DELETE FROM quaberenKod; DELETE FROM quaberenDosya; DELETE FROM quaberenClient");
            conn.Execute("INSERT INTO quaberenBaslik (plk) VALUES ('BASLIK1'), ('BASLIK2')");
            // Two firms: the post's _firma must be the one whose guidstr equals Firma ("bizim").
            conn.Execute("INSERT INTO quaberenFirma (guidstr, ack1) VALUES ('TFLUT-OTHER', 'baska'), (@Firma, 'bizim')", new { Firma });
            // 06TF02 already has durum 1, so only 06TF01 and 06TF03 count as unsent.
            conn.Execute("INSERT INTO quaberenArac (plk, durum) VALUES ('06TF01', 0), ('06TF02', 1), ('06TF03', 0)");
            conn.Execute("INSERT INTO quaberenKod (kod, durum) VALUES ('K1', 0)");
            conn.Execute("INSERT INTO quaberenDosya (guidstr, base64, durum) VALUES ('D1', 'QUJD', 0)");
            // Two clients: only the row whose serial_id equals Serial ("bu") is posted.
            conn.Execute("INSERT INTO quaberenClient (serial_id, ack1) VALUES (@Serial, 'bu'), ('TFLUT-BASKA', 'baska')", new { Serial });
        }

        /// <summary>
        /// The order is the three vehicles by id, then the code row, then the file row, so the
        /// seeded state reads "0,1,0,0,0".
        /// </summary>
        private static string Durum(System.Data.SqlClient.SqlConnection conn) => string.Join(",",
            conn.Query<int>("SELECT durum FROM quaberenArac ORDER BY id").Concat(conn.Query<int>("SELECT durum FROM quaberenKod"))
                .Concat(conn.Query<int>("SELECT durum FROM quaberenDosya")));

        [Fact]
        public void TenMinutePostSendsUnsentRowsOnceAndMarksThem()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = Driver(Firma))
            {
                Rows(conn);
                f.Call("wwFlutterMobil");
                var post = JObject.Parse(File.ReadAllText(Posts().Last()));
                Assert.Equal(Firma, (string)post["firma_guidstr"]);
                Assert.Equal(Serial, (string)post["serial_id"]);
                // There are two header rows and only the first, BASLIK1, goes into _baslik.
                Assert.Equal("BASLIK1", (string)post["_baslik"]["plk"]);
                Assert.Equal("bizim", (string)post["_firma"]["ack1"]);
                Assert.Equal(new[] { "06TF01", "06TF03" }, post["_arac"].Select(a => (string)a["plk"]).ToArray());
                Assert.Equal("K1", (string)post["_kod"].Single()["kod"]);
                Assert.Equal("D1", (string)post["_dosya"].Single()["guidstr"]);
                Assert.Equal("bu", (string)post["_client"].Single()["ack1"]);
                // After an accepted post every vehicle, code and file row has durum 1.
                Assert.Equal("1,1,1,1,1", Durum(conn));
                Assert.Contains("wwFlutter 200", f.Log);

                f.Call("wwFlutterMobil");
                var second = JObject.Parse(File.ReadAllText(Posts().Last()));
                // A second run sends no vehicle, code or file rows because all are flagged, but
                // the client row goes again.
                Assert.Empty(second["_arac"]);
                Assert.Empty(second["_kod"]);
                Assert.Empty(second["_dosya"]);
                Assert.Single(second["_client"]);
                Assert.DoesNotContain("hata", f.Log);
            }
        }

        [Fact]
        public void FiveSecondPostCarriesNewestWeight()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = Driver(Firma))
            {
                conn.Execute("DELETE FROM quaberenKg");
                // The rows are inserted newest first with distinct times; the post must carry
                // 22222, the row with the later tarih.
                conn.Execute("INSERT INTO quaberenKg (tarih, kg) VALUES (@yeni, 22222), (@eski, 11111)",
                    new { yeni = DateTime.Now, eski = DateTime.Now.AddMinutes(-5) });
                f.Call("wwFlutterMobilKg");
                Assert.Equal(22222m, (decimal)JObject.Parse(File.ReadAllText(Posts().Last()))["_Kg"]["kg"]);
                Assert.Contains("\"kg\":22222", f.Log);
            }
        }

        [Fact]
        public void RefusedPostLeavesRowsUnsent()
        {
            using (var conn = TestEnv.Kantar())
            using (var f = Driver("TFLUT-YABANCI"))
            {
                Rows(conn);
                int before = Posts().Length;
                f.Call("wwFlutterMobil");
                // A refused post writes no file, leaves the flags as seeded and logs the 403
                // status.
                Assert.Equal(before, Posts().Length);
                Assert.Equal("0,1,0,0,0", Durum(conn));
                Assert.Contains("wwFlutter 403", f.Log);
            }
        }
    }
}
