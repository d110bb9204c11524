/*
 * Drives the DBA jobs of MainForm from start to finish and checks what they leave behind. Db
 * resets the weighing, PDF and weighbridge tables, and Tartim inserts a finished weighing. Job
 * then runs a MainForm method through FormDriver on a separate thread and joins it. Assertions
 * read KNT_CIKIS, KNT_DBA_PDF and the PDFs under Pdf. Up runs at most once per process, guarded by
 * the static up: it prepares the database, writes a state file for the DbaService stub and starts
 * that stub and the Camera stub. Settings points the service URL, folders and camera URLs at those
 * stubs.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dapper;
using KantarWinService.models.kantar;
using Newtonsoft.Json;
using Xunit;

namespace KantarWinService.Tests
{
    /// <summary>The DBA jobs (run code dba) against the DbaService and Camera stand-ins.</summary>
    public class DbaTests
    {
        /// <summary>
        /// Offsets 2 and 3 from TestEnv.PortBase keep these two stubs off the offsets the other
        /// shown classes use (4, 43 and 44).
        /// </summary>
        private static readonly int DbaPort = TestEnv.PortBase + 2, CamPort = TestEnv.PortBase + 3;
        /// <summary>
        /// All DBA output goes under TestEnv.Work/dba. Ran is the marker file that the runcmd
        /// setting creates with touch, so its presence shows the command ran.
        /// </summary>
        private static readonly string Dir = Path.Combine(TestEnv.Work, "dba"), Pdf = Path.Combine(Dir, "pdf"), Resim = Path.Combine(Dir, "resim"), Ran = Path.Combine(Dir, "ran");
        /// <summary>
        /// Only a prefix: Settings appends "1.jpg" and "2.jpg" to form the two camera snapshot
        /// URLs.
        /// </summary>
        private static readonly string Cam = $"http://127.0.0.1:{CamPort}/kamera";
        /// <summary>
        /// Today is at midnight, so a month back is also at midnight. The stub's seeded
        /// measurements and the TARTIM_TARIH and DONEM checks in GetInfoFillsLookupTables all use
        /// this one value, which lets the date compare exactly.
        /// </summary>
        private static readonly DateTime LastMonth = DateTime.Today.AddMonths(-1);
        /// <summary>
        /// Next(100, 800) starts between 100 and 799, and each Tartim increments it first. A start
        /// of 412 gives the first weighing MAK 413, plate 34DB413 and ACK MSCU41300, and the next
        /// one 414.
        /// </summary>
        private static int n = new Random().Next(100, 800);
        private static bool up;

        /// <summary>
        /// Idempotent: the static up makes later calls return at once. up is set only after both
        /// stubs have started, so a failure on the way leaves it false and the next call tries
        /// again.
        /// </summary>
        private static void Up()
        {
            if (up) return;
            TestEnv.Database();
            Directory.CreateDirectory(Dir);
            // The service already holds last month's measurements of weighbridge 3401: one valid, one cancelled.
            string state = Path.Combine(Dir, "state.json");
            // The Select index gives ids 1 and 2, and sonOlcumId is that highest id. The
            // false/true array sets iptal per measurement, which is what makes GetInfo report one
            // valid and one cancelled count for 3401 with operator YB3401.
            File.WriteAllText(state, JsonConvert.SerializeObject(new
            {
                sonOlcumId = 2, sonIpId = 0, ipler = new object[0],
                olcumler = new[] { false, true }.Select((iptal, i) => new { id = i + 1, zaman = LastMonth, iptal, g = new { kantarNo = "3401", operatorNo = "YB3401", dbaBelgeNo = "ESKI" + i, arac1Plaka = "34ESK0" + i } })
            }));
            // The arguments are the port, the user and password that Settings also sends, the
            // stub's data file and the state file just written. The quotes keep paths that contain
            // spaces as single arguments.
            TestEnv.StartStub("DbaService", "DbaService", DbaPort, $"{DbaPort} dbauser dbapass \"{Path.Combine(TestEnv.Root, "stubs", "DbaService", "dba-data.json")}\" \"{state}\"");
            // The camera stub takes the same credentials that Settings passes as
            // dba_ipkamera_username and dba_ipkamera_password.
            TestEnv.StartStub("Camera", "Camera", CamPort, $"{CamPort} admin Kam3ra");
            up = true;
        }

        /// <summary>
        /// kamera becomes dba_ipkamera_aktif ("1" turns the photo pass on in
        /// CameraPassSendsPhotosUpdatesAndCancels). An empty kantarNo leaves dba_kantar_no blank,
        /// which the weighbridge theory shows makes the job choose from KNT_UDHB_KANTAR_LISTESI.
        /// </summary>
        private static object Settings(string kamera = "0", string kantarNo = "") => new
        {
            runfirmaKodu1 = "dba", diskvolumeinteger = "DBA-SERIAL", dbasystem = "test", dbaclientsurl_test = $"http://127.0.0.1:{DbaPort}/UdhbDbaService",
            dbaclientsusername_prod = "dbauser", dbaclientspassword_test = "dbapass", dba_pdf_konum = Pdf, dba_resim_konum = Resim, runcmd = "touch " + Ran,
            dba_kantar_no = kantarNo, dba_ipkamera_aktif = kamera, dba_ipkamera1 = Cam + "1.jpg", dba_ipkamera2 = Cam + "2.jpg",
            dba_ipkamera_username = "admin", dba_ipkamera_password = "Kam3ra", dba_resim_width = 320, dba_resimi_height = 240,
        };

        // Runs a job the way RunProcess does: on its own thread, joined.
        private static void Job(string method, string kamera = "0", string kantarNo = "")
        {
            // The using disposes the driver only after Join, so the form's timer is stopped and
            // the form freed once the job has finished.
            using (var f = new FormDriver(Settings(kamera, kantarNo)))
            {
                var t = new Thread(() => f.Call(method));
                t.Start();
                t.Join();
            }
        }

        // Empties the weighings and PDFs and sets the weighbridge list ("no:aktif:type|...").
        private static SqlConnection Db(string kantarlar = "3401:1:YON1")
        {
            // Up comes first so that the database and both stubs exist before the connection is
            // opened.
            Up();
            var c = TestEnv.Kantar();
            // Every DBA test starts with empty weighings, empty stored PDFs and only the
            // weighbridges given here.
            c.Execute("DELETE FROM KNT_CIKIS; DELETE FROM KNT_DBA_PDF; DELETE FROM KNT_UDHB_KANTAR_LISTESI");
            // Each entry splits on ':' into number, active flag and type. "3401:1:YON1" inserts
            // KANTAR_NO 3401, YETKI_BELGE_NO YB3401, type YON1 and AKTIF 1. "3401:1:" still yields
            // three parts with an empty type. An entry with fewer than two colons throws on k[2].
            foreach (var k in kantarlar.Split('|').Select(x => x.Split(':')))
                c.Execute("INSERT INTO KNT_UDHB_KANTAR_LISTESI (KANTAR_NO, YETKI_BELGE_NO, YETKI_BELGE_TURU, AKTIF) VALUES (@no, @yb, @tur, @aktif)", new { no = k[0], yb = "YB" + k[0], tur = k[2], aktif = int.Parse(k[1]) });
            // The caller owns the returned connection and disposes it with using.
            return c;
        }

        /// <summary>
        /// hes gives the starting HES (0 by default). plk replaces the generated plate, so a test
        /// can repeat the plate of an earlier weighing. gun shifts TAR2 and TRH2 by whole days from
        /// today.
        /// </summary>
        private static KNT_CIKIS Tartim(SqlConnection c, int hes = 0, string plk = null, string saat = "10:20:00", int gun = 0)
        {
            n++;
            // The fixed weights fix the PDF figures: gross 18000 + 2200 = 20200 and empty 12000 −
            // 2200 = 9800. After a test sets NET=19000 the gross becomes 21200. SCOPE_IDENTITY
            // returns numeric, which is why the key is read as decimal.
            decimal anah = c.ExecuteScalar<decimal>(@"INSERT INTO KNT_CIKIS (MAK, PLK, PLKDORSE, TAR2, SAAT2, TRH2, MUS, ACK, ACK2, ACK4, KASA, RUT, TART1, TART2, NET, HES)
                VALUES (@mak, @plk, '34DR01', @tar, @saat, @tar, 'ALICI AS', @kont, 'Ambarli (101)', '1111111111', '2200', '26000', 30000, 12000, 18000, @hes); SELECT SCOPE_IDENTITY()",
                new { mak = n.ToString(), plk = plk ?? "34DB" + n, tar = DateTime.Today.AddDays(gun), saat, kont = "MSCU" + n + "00", hes });
            // The row is read back so the caller sees the stored values and ANAH, not the
            // parameters it sent.
            return Row(c, anah);
        }

        /// <summary>
        /// Tests call Row again after each job, because the jobs rewrite HES, ACK9, ACK19, FISREF
        /// and ONAYACK in the database.
        /// </summary>
        private static KNT_CIKIS Row(SqlConnection c, decimal anah) => c.QuerySingle<KNT_CIKIS>("SELECT * FROM KNT_CIKIS WHERE ANAH=@anah", new { anah });

        /// <summary>
        /// The file name is the plate, a hyphen and the container number; plate 34DB413 with ACK
        /// MSCU41300 gives 34DB413-MSCU41300.pdf.
        /// </summary>
        private static string PdfFile(KNT_CIKIS r) => Path.Combine(Pdf, r.plk + "-" + r.ack + ".pdf");

        [Fact]
        public void NewWeighingIsSentWithPdfAndRunCmd()
        {
            using (var c = Db())
            {
                // The marker is removed first, so its presence later can only come from this run's
                // command.
                File.Delete(Ran);
                var t = Tartim(c);
                Job("dbDBARun");
                var r = Row(c, t.anah);
                // The expected document number joins the weighbridge, the four-digit current year
                // and ANAH: ANAH 57 gives "3401", the year, then "57".
                string no = "3401" + DateTime.Today.Year + t.anah;
                // After a successful send, HES is 1 and ACK9 and ACK19 both hold the document
                // number.
                Assert.Equal((1, no, no), ((int)r.hes, r.ack9, r.ack19));
                string pdf = File.ReadAllText(PdfFile(r));
                // Gross is net plus container tare, the empty weight the lighter weighing less the tare, the port from ACK2.
                foreach (var s in new[] { $"Belge No: {r.ack9}    Olcum Id: {r.fIsref}", "Brut Agirlik: 20200", "Arac Bos Agirligi: 9800", @"\(101\)) '" })
                    Assert.Contains(s, pdf);
                // The stored row is found by ANAH and document number. UHDB_ID holds FISREF, the
                // measurement id, as text.
                var row = c.QuerySingle("SELECT PDF, UHDB_ID FROM KNT_DBA_PDF WHERE ANAH=@anah AND BELGE_NO=@ack9", new { t.anah, r.ack9 });
                Assert.Equal(r.fIsref.ToString(), (string)row.UHDB_ID);
                // The blob in KNT_DBA_PDF must match the written file byte for byte.
                Assert.Equal(File.ReadAllBytes(PdfFile(r)), (byte[])row.PDF);
                // Waits up to five seconds so the command can finish after the job returns; the
                // assert then fails with a readable message.
                SpinWait.SpinUntil(() => File.Exists(Ran), 5000);
                Assert.True(File.Exists(Ran), "runcmd did not run");
            }
        }

        [Fact]
        public void UpdateIsSentAndCode11ClosesRowWithNumberFromMessage()
        {
            using (var c = Db())
            {
                var a = Tartim(c);
                Job("dbDBARun");
                string belgeA = Row(c, a.anah).ack9;
                // HES=9 marks the row as changed. With NET 19000 the resent PDF must show a gross
                // of 19000 + 2200 = 21200.
                c.Execute("UPDATE KNT_CIKIS SET HES=9, NET=19000 WHERE ANAH=@anah", new { a.anah });
                // The same plate five minutes later: the service answers DBA-11 naming the earlier document.
                var b = Tartim(c, 0, a.plk, "10:25:00");
                Job("dbDBARun");
                // The update rewrites the first weighing's PDF in place under the same file name.
                Assert.Contains("Brut Agirlik: 21200", File.ReadAllText(PdfFile(a)));
                Assert.Equal(1, (int)Row(c, a.anah).hes);
                // An update leaves a single KNT_DBA_PDF row for the weighing instead of adding a
                // second one.
                Assert.Equal(1, c.ExecuteScalar<int>("SELECT COUNT(*) FROM KNT_DBA_PDF WHERE ANAH=@anah", new { a.anah }));
                var r = Row(c, b.anah);
                // The refused weighing still ends closed (HES 1), but with FISREF 0 and ONAYACK
                // "11". Its ACK9 and ACK19 carry the earlier document number parsed from the
                // service message.
                Assert.Equal((1, 0, "11", belgeA, belgeA), ((int)r.hes, r.fIsref, r.onayack, r.ack9, r.ack19));
                Assert.Contains("Belge No: " + belgeA, File.ReadAllText(PdfFile(r)));
                Assert.Equal(belgeA, c.ExecuteScalar<string>("SELECT BELGE_NO FROM KNT_DBA_PDF WHERE ANAH=@anah", new { b.anah }));
            }
        }

        [Fact]
        public void CameraPassSendsPhotosUpdatesAndCancels()
        {
            using (var c = Db())
            {
                var t = Tartim(c, 10001);
                Job("dbDBARun", "1");
                var r = Row(c, t.anah);
                // Photo files are named plate_MAK_key.jpg in the Resim folder.
                string foto(string k) => Path.Combine(Resim, $"{t.plk}_{t.mak}_{k}.jpg");
                Assert.All(new[] { "01orj", "02orj" }, k => Assert.True(File.Exists(foto(k)), k));
                // The PDF reports the summed size of the 01res and 02res files: 5000 and 6000
                // bytes would print "Fotograf: 11000 bayt".
                Assert.Contains($"Fotograf: {new FileInfo(foto("01res")).Length + new FileInfo(foto("02res")).Length} bayt", File.ReadAllText(PdfFile(r)));

                // An update takes the photos of the first send and closes the row.
                c.Execute("UPDATE KNT_CIKIS SET HES=9, NET=19000 WHERE ANAH=@anah", new { t.anah });
                Job("dbDBARun", "1");
                Assert.Equal(1, (int)Row(c, t.anah).hes);
                // The update rewrites the PDF with the new gross, 19000 + 2200 = 21200.
                Assert.Contains("Brut Agirlik: 21200", File.ReadAllText(PdfFile(r)));

                // HES=200 asks for a cancel. Success leaves HES 2, keeps FISREF and clears ACK9
                // and ACK19.
                c.Execute("UPDATE KNT_CIKIS SET HES=200 WHERE ANAH=@anah", new { t.anah });
                Job("dbDBARun", "1");
                var i = Row(c, t.anah);
                Assert.Equal((2, r.fIsref, "", ""), ((int)i.hes, i.fIsref, i.ack9, i.ack19));
                // A second cancel is refused by the service (already cancelled).
                c.Execute("UPDATE KNT_CIKIS SET HES=200 WHERE ANAH=@anah", new { t.anah });
                Job("dbDBARun", "1");
                // A refused cancel leaves HES at 205, not the 2 of a successful one.
                Assert.Equal(205, Row(c, t.anah).hes);
            }
        }

        [Fact]
        public void GetInfoFillsLookupTables()
        {
            // Only Up is called here, not Db: this test clears its own tables and needs no
            // weighing.
            Up();
            using (var c = TestEnv.Kantar())
            {
                // The six KNT_UDHB_ tables are named by concatenation and emptied, so every row
                // asserted below comes from GetInfo.
                foreach (var t in "YONTEM_TUR_KOD KANTAR_LISTESI YETKILISTESI LIMANSORGU TAHAKKUK BILDIRIM_OZET".Split(' ')) c.Execute("DELETE FROM KNT_UDHB_" + t);
                c.Execute("DELETE FROM KNT_KOD WHERE GRUP=10; DELETE FROM KNT_PARAMS WHERE grup='dba_servisYetkiList'");
                // A right the service no longer lists goes.
                c.Execute("INSERT INTO KNT_PARAMS (grup, ack1, serial_id) VALUES ('dba_servisYetkiList', '6999', 'DBA-SERIAL')");
                // A stale port in group 10; the assertion on KNT_KOD shows the group is rebuilt
                // without it.
                c.Execute("INSERT INTO KNT_KOD (KODU, GRUP, ACK) VALUES ('999', 10, 'ESKI LIMAN')");
                Job("GetInfo");
                string list(string sql) => string.Join(",", c.Query<string>(sql));
                Assert.Equal("YON1,YON2", list("SELECT KODU FROM KNT_UDHB_YONTEM_TUR_KOD ORDER BY KODU"));
                Assert.Equal("3401:YB3401,3402:YB3402", list("SELECT KANTAR_NO + ':' + YETKI_BELGE_NO FROM KNT_UDHB_KANTAR_LISTESI ORDER BY KANTAR_NO"));
                // Port names: first 37 characters of UNVAN without | ( ), then the id; KNT_KOD group 10 is rebuilt from them.
                string ports = "Haydarpaşa Limanı  TCDD (102),Henüz numara verilmemiş liman (0),Marport Liman İşletmeleri Ambarlı (101),Mersin Uluslararası Liman İşletmecili (205)";
                // The list is sorted by ACK, so "Henüz..." (0) sorts between Haydarpaşa and
                // Marport, not by id.
                Assert.Equal(ports, list("SELECT ACK FROM KNT_UDHB_LIMANSORGU ORDER BY ACK"));
                Assert.Equal(ports, list("SELECT ACK FROM KNT_KOD WHERE GRUP=10 ORDER BY ACK"));
                Assert.Equal(5, c.ExecuteScalar<int>("SELECT COUNT(*) FROM KNT_UDHB_TAHAKKUK"));
                // DONEM is year × 100 + month, so month 7 of year Y is 100·Y + 7. The payment
                // number is "100245" followed by last month as yyyyMM.
                var th = c.QuerySingle("SELECT BELGE_ADETI, TOPLAM_TUTAR, ODEME_NO FROM KNT_UDHB_TAHAKKUK WHERE DONEM=@d", new { d = LastMonth.Year * 100 + LastMonth.Month });
                // The values go through Convert because the dynamic row carries the column's own
                // numeric type.
                Assert.Equal((1, 42.5m, $"100245{LastMonth:yyyyMM}"), (Convert.ToInt32(th.BELGE_ADETI), Convert.ToDecimal(th.TOPLAM_TUTAR), (string)th.ODEME_NO));
                Assert.Equal("3401:YB3401:1:1", list("SELECT KANTAR_NO + ':' + OPERATOR_NO + ':' + CAST(GECERLI_DBA_SAYI AS varchar(9)) + ':' + CAST(IPTAL_DBA_SAYI AS varchar(9)) FROM KNT_UDHB_BILDIRIM_OZET"));
                // This compares exactly only because the seeded zaman is LastMonth itself, at
                // midnight.
                Assert.Equal(LastMonth, c.ExecuteScalar<DateTime>("SELECT TARTIM_TARIH FROM KNT_UDHB_BILDIRIM_OZET"));
                // Rights 7001 and 7002 are stored with the serial DBA-SERIAL from
                // diskvolumeinteger, and the pre-seeded 6999 is gone.
                Assert.Equal("7001:s3401||U-3401:DBA-SERIAL,7002:s3402||U-3402:DBA-SERIAL", list("SELECT ack1 + ':' + ack5 + ':' + serial_id FROM KNT_PARAMS WHERE grup='dba_servisYetkiList' ORDER BY ack1"));
            }
        }

        [Fact]
        public void DownloadItemRewritesPdfsOfLastFourDays()
        {
            using (var c = Db())
            {
                // All three weighings are sent in one pass, so each gets ACK9 and ACK19.
                var ts = new[] { Tartim(c), Tartim(c), Tartim(c) };
                Job("dbDBARun");
                var rs = ts.Select(t => Row(c, t.anah)).ToArray();
                // HES 1, dated six days back.
                var eski = Tartim(c, 1, null, "10:20:00", -6);
                // Giving it the first weighing's document number means the number alone would
                // match it; the final assertion shows its date keeps it out.
                c.Execute("UPDATE KNT_CIKIS SET ACK9=@ack9 WHERE ANAH=@anah", new { rs[0].ack9, eski.anah });
                // Blanks ACK19 on every row except the old one, so the download's refilling of
                // ACK19 with ACK9 is visible.
                c.Execute("UPDATE KNT_CIKIS SET ACK19='' WHERE ANAH<>@anah", new { eski.anah });
                // The PDFs are deleted so that finding them afterwards proves the download wrote
                // them.
                foreach (var r in rs) File.Delete(PdfFile(r));
                // The menu item runs on the test thread through PerformClick, not through Job.
                using (var f = new FormDriver(Settings()))
                    f.Get<ToolStripMenuItem>("belgeIndirToolStripMenuItem").PerformClick();
                foreach (var r in rs)
                {
                    Assert.Contains("Belge No: " + r.ack9, File.ReadAllText(PdfFile(r)));
                    var d = Row(c, r.anah);
                    Assert.Equal((1, r.ack9), ((int)d.hes, d.ack19));
                }
                // No PDF is written for the old weighing, even though it shares a document number.
                Assert.False(File.Exists(PdfFile(eski)));
            }
        }

        [Fact]
        public void IpItemStoresReturnedRanges()
        {
            Up();
            using (var c = TestEnv.Kantar())
            using (var f = new FormDriver(Settings()))
            {
                // Both parameter groups are cleared, then only right 7001 is added, so the stored
                // IP row can belong only to it.
                c.Execute("DELETE FROM KNT_PARAMS WHERE grup IN ('dba_servisYetkiList', 'dba_servisYetkiIpList')");
                c.Execute("INSERT INTO KNT_PARAMS (grup, ack1, serial_id) VALUES ('dba_servisYetkiList', '7001', 'DBA-SERIAL')");
                // The dialog blocks inside PerformClick, so a UI timer is what fills it. It ticks
                // on the UI thread every 200 ms until FormipTanimlama is open, then stops, enters
                // the IP and presses btnTamam.
                var closer = new System.Windows.Forms.Timer { Interval = 200 };
                closer.Tick += (s, e) =>
                {
                    var d = Application.OpenForms.OfType<view.dba.FormipTanimlama>().FirstOrDefault();
                    if (d == null) return;
                    closer.Stop();
                    d.Controls.Find("txtIP", false)[0].Text = "10.1.2.3";
                    ((Button)d.Controls.Find("btnTamam", false)[0]).PerformClick();
                };
                closer.Start();
                f.Get<ToolStripMenuItem>("ipTanimlaToolStripMenuItem").PerformClick();
                closer.Dispose();
                // The stub returns a range whose start and end are both the entered address. It is
                // stored with the right in ack2 and the serial in serial_id.
                Assert.Equal("7001:10.1.2.3:10.1.2.3:DBA-SERIAL", string.Join(",", c.Query<string>("SELECT ack2 + ':' + ack4 + ':' + ack5 + ':' + serial_id FROM KNT_PARAMS WHERE grup='dba_servisYetkiIpList'")));
                // timerPrint must be running again once the dialog has closed.
                Assert.True(f.Get<System.Windows.Forms.Timer>("timerPrint").Enabled);
            }
        }

        /// <summary>
        /// The longest run of digits wins: "Belge 12 ile 3401202577 aynı" has runs 12 and
        /// 3401202577 and yields the latter. No digits, or a null message, yields 0.
        /// </summary>
        [Theory]
        [InlineData("DBA-11: 15 dakikadan önce ölçüm yapılamaz. Önceki belge no: 340120251", 340120251L)]
        [InlineData("Belge 12 ile 3401202577 aynı", 3401202577L)]
        [InlineData("numara yok", 0L)]
        [InlineData(null, 0L)]
        public void GetUDHBOlcumBelgeNoTakesLongestDigitRun(string mesaj, long beklenen)
        {
            using (var f = new FormDriver(Settings()))
                Assert.Equal(beklenen, f.Call("GetUDHBOlcumBelgeNo", mesaj));
        }

        /// <summary>
        /// Each case gives dba_kantar_no, the weighbridge list and the expected "number type
        /// authority". "3402" is used even though it is inactive, and its "Yöntem1" prints as YON1.
        /// "3499" is not listed, so the authority is empty and the split gives "". A blank setting
        /// picks the active entry or, if none is active, 3401. "Y-1" and an empty type both print
        /// as YON1.
        /// </summary>
        [Theory]
        [InlineData("3402", "3401:1:YON1|3402:0:Yöntem1", "3402 YON1 YB3402")]
        [InlineData("3499", "3401:1:YON1", "3499 YON1 ")]
        [InlineData("", "3401:0:Y-1|3402:1:YON2", "3402 YON2 YB3402")]
        [InlineData("", "3401:0:Y-1|3402:0:YON2", "3401 YON1 YB3401")]
        [InlineData("", "3401:1:", "3401 YON1 YB3401")]
        public void WeighbridgeChoiceAndYon1Spellings(string ayar, string kantarlar, string beklenen)
        {
            using (var c = Db(kantarlar))
            {
                var t = Tartim(c);
                Job("dbDBARun", "0", ayar);
                var e = beklenen.Split(' ');
                Assert.Contains($"(Kantar No: {e[0]}    Yontem: {e[1]}    Yetki Belgesi: {e[2]}) '", File.ReadAllText(PdfFile(Row(c, t.anah))));
            }
        }
    }
}
