/*
 * Tests the exchange between the scale database and the partner program's database through
 * FormDriver. Weighings go out as despatch header and detail rows, and filtered customers and
 * materials are copied back. Each test opens both connections from TestEnv, empties the tables
 * with Clean, seeds rows and runs a form method by name. It then reads both sides back with
 * Header, Detail and Cikis, which find rows by the weighing GUID. Expected and actual values are
 * compared as J strings, so one assertion covers several columns.
 */
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Xunit;

namespace KantarWinService.Tests
{
    /// <summary>Run code akilliprogram2025: despatch records, customers and materials with the partner program's database.</summary>
    public class AkilliTests
    {
        /// <summary>
        /// Builds the anonymous settings object given to FormDriver. user sets the client user
        /// name, and firma and stok set the customer-group and material-group filters, which are
        /// empty by default.
        /// </summary>
        private static object Settings(string user = "renrono", string firma = "", string stok = "") =>
            new { runfirmaKodu1 = "akilliprogram2025", diskvolumeinteger = "AKL", clientsusername = user, firma_filtre = firma, stok_filtre = stok };

        private static void Clean(SqlConnection k, SqlConnection a)
        {
            // Partner tables are emptied along with the scale tables, so rows left from an earlier
            // test or run cannot satisfy the single-row lookups below.
            a.Execute("DELETE FROM tbl_cari; DELETE FROM tbl_malzeme; DELETE FROM tbl_irsaliye; DELETE FROM tbl_irsaliye_detay");
            k.Execute("DELETE FROM KNT_FIRMA; DELETE FROM KNT_STOK; DELETE FROM KNT_CIKIS; DELETE FROM KNT_BASF");
        }

        /// <summary>
        /// Inserts an unsent weighing (HES=0) whose GUID and MAK both take guid. TART1 is net plus
        /// the fixed TART2 of 5000, so gross minus tare equals NET: net 24500 gives TART1 29500.
        /// ACK2 and ACK3 carry the TCKN and the driver name.
        /// </summary>
        private static void Weighing(SqlConnection k, string guid, string kodu, string kodu1, string kasa, decimal net, string tckn = "", string sofor = "") =>
            k.Execute(@"INSERT INTO KNT_CIKIS (MAK, PLK, TAR1, SAAT1, TAR2, SAAT2, CINS, MUS, KODU, KODU1, KODU2, KASA, TART1, TART2, NET, KULLANICIREF, GUID, ACK2, ACK3, HES)
                VALUES (@guid, '35AKL01', GETDATE(), '10:00:00', GETDATE(), '10:20:00', 'KUM', 'ALICI AS', @kodu, @kodu1, 'C-AKL1', @kasa, @tart1, 5000, @net, '7', @guid, @tckn, @sofor, 0)",
                new { guid, kodu, kodu1, kasa, tart1 = net + 5000, net, tckn, sofor });

        /// <summary>
        /// Joins the values with '|' using the invariant culture, so decimals print with a dot on
        /// any locale: J(10, 5, "akl-satis") gives "10|5|akl-satis" and 24.5 stays "24.5".
        /// </summary>
        private static string J(params object[] v) => string.Join("|", v.Select(x => System.Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)));

        /// <summary>
        /// Header and Detail find partner rows by the GUID stored in islem_notu and
        /// detay_nakliye_bilgisi. QuerySingle throws when zero or several rows match, so each call
        /// also checks that there is exactly one.
        /// </summary>
        private static dynamic Header(SqlConnection a, string guid) => a.QuerySingle("SELECT * FROM tbl_irsaliye WHERE islem_notu=@guid", new { guid });
        private static dynamic Detail(SqlConnection a, string guid) => a.QuerySingle("SELECT * FROM tbl_irsaliye_detay WHERE detay_nakliye_bilgisi=@guid", new { guid });
        /// <summary>
        /// HES is the sent flag, and FISREF and FISLINEREF hold the partner header and detail
        /// ref_no after a send.
        /// </summary>
        private static dynamic Cikis(SqlConnection k, string guid) => k.QuerySingle("SELECT HES, FISREF, FISLINEREF FROM KNT_CIKIS WHERE GUID=@guid", new { guid });

        [Fact]
        public void SendWritesHeaderAndDetailThenUpdatesOnRerun()
        {
            using (var k = TestEnv.Kantar())
            using (var a = TestEnv.Akilli())
            {
                Clean(k, a);
                // KULLANICIREF '7' on every weighing resolves to this operator, whose name is
                // expected in satis_temsilcisi.
                k.Execute("INSERT INTO KNT_BASF (KODU, ADI, DELETED) VALUES ('7', 'operator', 0)");
                k.Execute("INSERT INTO KNT_STOK (KOD, REF, ACK2, BIRIM, BARKOD1) VALUES ('M-TON', 41, 'AGREGA', 'ton', '8690041'), ('M-KG', 42, 'AGREGA', 'kg', '8690042')");
                Weighing(k, "akl-satis", "Satış", "M-TON", "K1", 24500, "12345678901", "Ali Veli");
                Weighing(k, "akl-alis", "alis", "M-KG", "K1", 12000);
                // A blank KASA keeps this weighing out of the send, so it must stay at HES=0 with
                // no header.
                Weighing(k, "akl-nokasa", "alis", "M-KG", " ", 9000);
                using (var f = new FormDriver(Settings()))
                    f.Call("SendAkilli_Eirsaliye");

                var h = Header(a, "akl-satis");
                var d = Detail(a, "akl-satis");
                // A sale gives islem_kodu 10 and islem_tipi 5, and the GUID also lands in
                // dorse_no.
                Assert.Equal(J(10, 5, "akl-satis"), J(h.islem_kodu, h.islem_tipi, h.dorse_no));
                // The detail links to its header by refer_no. mlz_kodu takes the stock REF (41)
                // and yedek_kod1 takes the stock code. With unit ton, the net 24500 becomes miktar
                // 24.5.
                Assert.Equal(J(h.ref_no, "41", "ton", 24.5, "8690041", "M-TON"), J(d.refer_no, d.mlz_kodu, d.birim, d.miktar, d.barkod, d.yedek_kod1));
                // The driver name is split into first name and surname, and the first part is
                // trimmed before comparing.
                Assert.Equal(J("Ali", "Veli", "12345678901", "operator"), J(((string)h.sofor_ad).Trim(), h.sofor_soyad, h.sofor_tckn, h.satis_temsilcisi));
                var c = Cikis(k, "akl-satis");
                // After a send, the weighing is marked HES=1 and carries both partner ref_no
                // values.
                Assert.Equal(J(1, h.ref_no, d.ref_no), J(c.HES, c.FISREF, c.FISLINEREF));

                var h2 = Header(a, "akl-alis");
                // A purchase gives islem_kodu 1 and islem_tipi 6, and an empty ACK2 yields the
                // fixed TCKN asserted here.
                Assert.Equal(J(1, 6, "11111111111"), J(h2.islem_kodu, h2.islem_tipi, h2.sofor_tckn));
                // With unit kg, the net is copied unchanged as 12000.
                Assert.Equal(12000.0, (double)Detail(a, "akl-alis").miktar);
                Assert.Equal(0, (int)Cikis(k, "akl-nokasa").HES);
                Assert.Equal(0, a.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_irsaliye WHERE islem_notu='akl-nokasa'"));

                // The partner rows were stored but the weighing is back at HES=0 (its marking failed):
                // the next pass, by another client user, updates the same rows.
                k.Execute("UPDATE KNT_CIKIS SET HES=0, NET=26000 WHERE GUID='akl-satis'");
                using (var f = new FormDriver(Settings("kantar")))
                    f.Call("SendAkilli_Eirsaliye");
                // The counts stay at one because the rerun updates the header and detail found by
                // GUID instead of inserting new ones.
                Assert.Equal(1, a.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_irsaliye WHERE islem_notu='akl-satis'"));
                Assert.Equal(1, a.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_irsaliye_detay WHERE detay_nakliye_bilgisi='akl-satis'"));
                var d3 = Detail(a, "akl-satis");
                // The detail keeps its ref_no and header link while miktar follows the new NET:
                // 26000 / 1000 = 26.
                Assert.Equal(J(d.ref_no, h.ref_no, 26.0), J(d3.ref_no, d3.refer_no, d3.miktar));
                // The updated header has an empty driver TCKN and first name.
                Assert.Equal(J("", ""), J(Header(a, "akl-satis").sofor_tckn, Header(a, "akl-satis").sofor_ad));
                c = Cikis(k, "akl-satis");
                // Marking repeats with the same references, so FISREF and FISLINEREF still point
                // at the original rows.
                Assert.Equal(J(1, h.ref_no, d.ref_no), J(c.HES, c.FISREF, c.FISLINEREF));
            }
        }

        [Fact]
        public void FailedDetailInsertRollsBackHeaderAndLeavesHesZero()
        {
            using (var k = TestEnv.Kantar())
            using (var a = TestEnv.Akilli())
            {
                Clean(k, a);
                // This material code has no KNT_STOK row, yet the weighing is still sent on the
                // later pass.
                Weighing(k, "akl-fail", "satis", "M-YOK", "K1", 15000);
                // Renaming this detail column makes the detail insert fail after the header is
                // written.
                a.Execute("ALTER TABLE tbl_irsaliye_detay RENAME COLUMN yeni_yedek3 TO yeni_yedek3_x");
                // The finally block restores the column even when an assertion fails, so later
                // tests see the normal schema.
                try
                {
                    using (var f = new FormDriver(Settings()))
                    {
                        f.Call("SendAkilli_Eirsaliye");
                        // The failure is logged with the weighing's plate and machine, and Call
                        // still returns.
                        Assert.Contains("HATA : Irsaliye Plaka:35AKL01  Mak:akl-fail", f.Log);
                    }
                }
                finally { a.Execute("ALTER TABLE tbl_irsaliye_detay RENAME COLUMN yeni_yedek3_x TO yeni_yedek3"); }
                // No header remains, so the header was rolled back with the failed detail, and the
                // weighing stays unsent for a retry.
                Assert.Equal(0, a.ExecuteScalar<int>("SELECT COUNT(*) FROM tbl_irsaliye"));
                Assert.Equal(0, (int)Cikis(k, "akl-fail").HES);

                // The next pass sends it.
                using (var f = new FormDriver(Settings()))
                    f.Call("SendAkilli_Eirsaliye");
                // The retry links the detail to the new header and marks the weighing HES=1.
                Assert.Equal(Header(a, "akl-fail").ref_no, Detail(a, "akl-fail").refer_no);
                Assert.Equal(1, (int)Cikis(k, "akl-fail").HES);
            }
        }

        [Fact]
        public void StartCopiesFilteredCustomersAndMaterialsAndUpdatesByKod()
        {
            using (var k = TestEnv.Kantar())
            using (var a = TestEnv.Akilli())
            {
                Clean(k, a);
                // The two customers are in different groups, and only the MUSTERI one matches the
                // filter given below.
                a.Execute(@"INSERT INTO tbl_cari (cari_kodu, cari_ad_unvan, cari_grubu, vergi_dairesi, vergi_no, adres, il, ilce, telefon, eposta, yetkili)
                    VALUES ('C-AKL1', 'ALICI AS', 'MUSTERI', 'KORDON', '1234567890', 'Liman Cad. 1', 'IZMIR', 'KONAK', '02321234567', 'a@alici.com', 'Ayse Kaya'),
                           ('C-AKL2', 'SATICI LTD', 'TEDARIKCI', '', '', '', '', '', '', '', '')");
                a.Execute("INSERT INTO tbl_malzeme (mlz_kodu, mlz_tanim, mlz_grubu, birim, barkod) VALUES ('M-AKL1', 'KUM', 'AGREGA', 'ton', '8690001'), ('M-AKL2', 'CIMENTO', 'BAGLAYICI', 'kg', '8690002')");
                // The partner ref_no is read back because it is generated on the partner side and
                // copied into KNT_STOK.REF.
                int ref1 = a.ExecuteScalar<int>("SELECT ref_no FROM tbl_malzeme WHERE mlz_kodu='M-AKL1'");
                using (var f = new FormDriver(Settings("renrono", "MUSTERI", "AGREGA")))
                {
                    f.Call("UpdateAkilliDB");
                    // Running QuerySingle over the whole table also checks that the filters copied
                    // exactly one customer and one material.
                    var firma = k.QuerySingle("SELECT * FROM KNT_FIRMA");
                    Assert.Equal(J("C-AKL1", "ALICI AS", "KORDON", "1234567890", "Liman Cad. 1", "IZMIR", "KONAK", "02321234567", "a@alici.com", "Ayse Kaya"),
                        J(firma.KOD, firma.ACK, firma.VERGIDAIRE, firma.VERGINO, firma.ADR1, firma.IL, firma.ILCE, firma.TEL, firma.EPOSTA, firma.ILGILI));
                    var stok = k.QuerySingle("SELECT * FROM KNT_STOK");
                    Assert.Equal(J("M-AKL1", "KUM", ref1, "AGREGA", "ton", "8690001"),
                        J(stok.KOD, stok.ACK, stok.REF, stok.ACK2, stok.BIRIM, stok.BARKOD1));

                    // Both names change on the partner side. The second sync must update by code,
                    // which the single-row reads below confirm.
                    a.Execute("UPDATE tbl_cari SET cari_ad_unvan='ALICI AS YENI'; UPDATE tbl_malzeme SET mlz_tanim='ELEK KUMU'");
                    f.Call("GetAkilliCariStok");
                }
                Assert.Equal("ALICI AS YENI", k.QuerySingle<string>("SELECT ACK FROM KNT_FIRMA"));
                Assert.Equal("ELEK KUMU", k.QuerySingle<string>("SELECT ACK FROM KNT_STOK"));
            }
        }
    }
}
