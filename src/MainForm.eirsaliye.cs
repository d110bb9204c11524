/*
 * Turns finished weighings into dispatch notes by one of two routes, each run only when a
 * company-code setting in txtkantar asks for it. The first writes a header row and a detail row
 * into a second SQL database, and the second sends a model to a Sovos web service. Both routes
 * read the KNT_CIKIS rows still flagged HES=0 with a non-blank KASA, handle them one at a time,
 * and set HES=1 only after success, so a failed weighing is selected again on the next run. A
 * companion sync copies customers and materials from the second database into KNT_FIRMA and
 * KNT_STOK, and the first route reads those rows back by KOD. The loops run on the form's thread
 * and call Application.DoEvents between steps, and errors are logged per weighing through MemoYaz
 * so one bad row does not stop the rest.
 */
using Dapper.Contrib.Extensions;
using KantarWinService.Entegre_eirsaliyeler;
using KantarWinService.Entegre_eirsaliyeler.SovosModel;
using KantarWinService.Tools;
using KantarWinService.models.akilli;
using KantarWinService.models.kantar;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO.Compression;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml;
using Dapper;
using System.Data.SqlClient;
using System.Net.Http;
using System.ServiceModel.Activation;
using System.Security.Policy;

namespace KantarWinService
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Writes each pending weighing into the second database as a tbl_irsaliye header plus one
        /// tbl_irsaliye_detay line, in its own transaction, and then marks the weighing as done.
        /// </summary>
        private void SendAkilli_Eirsaliye()
        {

            // The routine does nothing unless one of the three company-code slots holds this exact
            // value.
            if ((txtkantar.runfirmaKodu1 == "akilliprogram2025")
                || (txtkantar.runfirmaKodu2 == "akilliprogram2025")
                || (txtkantar.runfirmaKodu3 == "akilliprogram2025")
            )
            {
                try
                {
                    MemoYaz("SendAkilli_Eirsaliye başladı", "", true);

                    // Selects only unprocessed weighings (HES=0) whose KASA is not blank or spaces
                    // only, in ANAH order, with the operator's name from KNT_BASF as adisoyad.
                    string sqlstr_1 = " SELECT ck.*, basf.ADI adisoyad\r\n" +
                                    "FROM  dbo.KNT_CIKIS ck\r\n" +
                                    "    LEFT OUTER JOIN dbo.KNT_BASF basf ON basf.KODU=ck.KULLANICIREF\r\n" +
                                    "WHERE (1=1) AND (HES=0) and (LTRIM(KASA)<>'') ORDER BY ck.ANAH  ";


                    // This connection is to the scale database; the per-row lookups and the HES
                    // update below all go through it.
                    using (var sqlCon = new SqlConnection(Baglan.connectionString()))
                    {
                        // All rows are read into a list before the loop starts, so the same
                        // connection is free for the lookups and updates made inside it.
                        var CIKIS = sqlCon.Query<KNT_CIKIS>(sqlstr_1).ToList();
                        if ((CIKIS != null) && (CIKIS.Count > 0))
                        {
                            foreach (var r in CIKIS)
                            {
                                // Keeps the form responsive while a long list is processed on its
                                // thread.
                                Application.DoEvents();
                                // guId is the key that ties this weighing to its rows in the
                                // second database, through islem_notu on the header and
                                // detay_nakliye_bilgisi on the detail. It decides below whether to
                                // insert or update.
                                string guId = r.guId.Trim();
                                // The lowered, converted kodu is compared with "satis" below; a
                                // blank value is treated as "alis" and so takes the non-sale
                                // codes.
                                string islemtipi = tools.ConvertTurkishChar(r.kodu.ToLower());
                                if (islemtipi.Trim() == "") islemtipi = "alis";
                                
                                // KNT_STOK is filled by GetAkilliCariStok from tbl_malzeme, so
                                // REF, ACK2, BIRIM and BARKOD1 read below come back from the
                                // partner's material record.
                                var stok = sqlCon.QueryFirstOrDefault<KNT_STOK>("SELECT TOP 1 * FROM KNT_STOK where KOD=@kodu1", new
                                {
                                    kodu1 = r.kodu1.Trim()
                                });
                                // An unmatched material falls back to an empty KNT_STOK, so the
                                // property reads below do not start from a null object.
                                if (stok == null) stok = new KNT_STOK();

                                var IRS = new tbl_irsaliye();
                                var IRSD = new tbl_irsaliye_detay();

                                // "satis" gives islem_kodu 10 and islem_tipi 5, and every other
                                // type gives 1 and 6. The detail copies both values further down.
                                if (islemtipi == "satis")
                                {
                                    IRS.islem_kodu = 10;
                                    IRS.islem_tipi = 5;
                                }
                                else
                                {
                                    IRS.islem_kodu = 1;
                                    IRS.islem_tipi = 6;
                                }

                                IRS.belge_tarihi = r.tar2;
                                IRS.belge_saati = r.saat2;
                                IRS.cari_kodu = r.kodu2;
                                IRS.cari_ad_unvan = r.mus;
                                IRS.belge_no = r.mak;
                                // Weights are cast to int for the note, which truncates them: a
                                // tart1 of 24500.7 shows as 24500.
                                IRS.aciklama = string.Format("tipi={0}  Plaka:{1} mak={2} 1.kg={3} 2.Kg={4}  net={5}", islemtipi, r.plk, r.mak, (int)r.tart1, (int)r.tart2, (int)r.net);
                                IRS.satis_temsilcisi = r.adisoyad;
                                IRS.teslim_tarihi = r.tar2;
                                // The header's islem_notu is the guId that the lookup inside the
                                // transaction searches for.
                                IRS.islem_notu = guId.Trim();
                                IRS.nakliye_bilgisi = txtkantar.clientsusername;
                                IRS.plaka_no = r.plk;
                                IRS.dorse_no = r.plkdorse;
                                // A blank trailer plate is replaced by the guId, so dorse_no is
                                // never left empty.
                                if (r.plkdorse.Trim() == "")
                                {
                                    IRS.dorse_no = guId.Trim();
                                }

                                IRSD.belge_tarihi = r.tar2;
                                IRSD.cari_kodu = r.kodu2;
                                IRSD.cari_ad_unvan = r.mus;
                                IRSD.belge_no = r.mak;
                                // Material group, code, unit and barcode come from the matched
                                // stock row. mlz_kodu is the partner's ref_no, which the sync
                                // stored in REF.
                                IRSD.mlz_grubu = stok.ACK2.Trim();
                                IRSD.mlz_kodu = stok.REF.ToString();
                                IRSD.mlz_tanim = r.CINS.Trim();
                                IRSD.birim = stok.BIRIM.Trim();
                                // The quantity starts as the net weight. A unit of "ton" in any
                                // letter case divides it by 1000, so a net of 24500 becomes 24.5,
                                // and a net of 0 or less becomes 0 in that case.
                                IRSD.miktar = (float)r.net;
                                if (IRSD.birim.ToLower() == "ton")
                                {
                                    if (r.net > 0)
                                    {
                                        IRSD.miktar = (float)(r.net / 1000);
                                    }
                                    else IRSD.miktar = 0;
                                }

                                IRSD.satis_temsilcisi = r.adisoyad;
                                // The detail repeats the header's codes, so a sale line carries 5
                                // and 10 like its header.
                                IRSD.islem_tipi = IRS.islem_tipi;
                                IRSD.yedek_kod1 = r.kodu1.Trim();
                                IRSD.personel = r.adisoyad;
                                IRSD.detay_islem_kodu = IRS.islem_kodu;
                                IRSD.teslim_tarihi = r.tar2;
                                // The entered quantity and unit are copied after the ton
                                // conversion, so they match miktar and birim.
                                IRSD.girilen_miktar = IRSD.miktar;
                                IRSD.girilen_birim = IRSD.birim;
                                IRSD.barkod = stok.BARKOD1.Trim();
                                // This second copy of the guId lets the detail be found even when
                                // its header is not.
                                IRSD.detay_nakliye_bilgisi = guId.Trim();


                                // Driver fields are filled only for this client username. For
                                // everyone else, sofor_ad, sofor_soyad and sofor_tckn stay unset.
                                if (txtkantar.clientsusername == "renrono")
                                {
                                    if (r.ack3.Trim().Length > 0)
                                    {
                                        try
                                        {
                                            // Any exception from splitting ack3 or indexing the
                                            // result is swallowed, and the driver name is then
                                            // left unset.
                                            string[] adisoyadsplit = adsoyadayir(r.ack3);
                                            IRS.sofor_ad = adisoyadsplit[0];
                                            IRS.sofor_soyad = adisoyadsplit[1];
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    // The driver id comes from ack2. When it is blank, a fixed
                                    // eleven-digit value is written instead.
                                    IRS.sofor_tckn = r.ack2.Trim();
                                    if (IRS.sofor_tckn.Trim().Length == 0)
                                    {
                                        IRS.sofor_tckn = "11111111111";
                                    }
                                }


                                // Each weighing gets its own connection and transaction on the
                                // second database, so its header and detail are committed or
                                // rolled back together.
                                using (var con = new SqlConnection(Baglan.EkBaglanti()))
                                {
                                    con.Open();

                                    using (SqlTransaction transaction = con.BeginTransaction())
                                    {
                                        // con was opened just above, so this branch is not taken
                                        // in the normal path.
                                        if (transaction.Connection.State != System.Data.ConnectionState.Open)
                                        {
                                            transaction.Connection.Open();
                                        }

                                        // This flag becomes true only once both rows are inserted
                                        // or both are updated, and it decides between commit and
                                        // rollback.
                                        bool isknowinsert = false;
                                        try
                                        {
                                            Int64 ref_no = 0;
                                            Int64 refer_no = 0;

                                            // The lookup runs inside the transaction and finds a
                                            // header written for this guId by an earlier run.
                                            var IRS0 = con.QueryFirstOrDefault<tbl_irsaliye>(
                                             "SELECT TOP 1 * FROM tbl_irsaliye where islem_notu=@islemNotu",
                                             new
                                             {
                                                 islemNotu = guId.Trim(),
                                             },
                                             transaction);
                                            // A found header's ref_no is carried into IRS for the
                                            // update below, and refer_no becomes non-zero, which
                                            // selects the update path.
                                            if ((IRS0 != null) && (IRS0.ref_no > 0))
                                            {
                                                refer_no = IRS0.ref_no;
                                                IRS.ref_no = refer_no;
                                            }

                                            var IRSD0 = con.QueryFirstOrDefault<tbl_irsaliye_detay>(
                                                "SELECT TOP 1 * FROM tbl_irsaliye_detay where detay_nakliye_bilgisi=@islemNotu",
                                                new
                                                {
                                                    islemNotu = guId.Trim(),
                                                },
                                                transaction);
                                            // When the detail exists, it is linked to the header
                                            // ref found so far. If no header was found, the header
                                            // ref is taken from the detail's own refer_no. For
                                            // example, with no header and a detail whose refer_no
                                            // is 57, refer_no becomes 57 and both rows are
                                            // updated.
                                            if ((IRSD0 != null) && (IRSD0.ref_no > 0))
                                            {
                                                ref_no = IRSD0.ref_no;
                                                IRSD.ref_no = ref_no;
                                                IRSD.refer_no = refer_no;
                                                if (refer_no == 0)
                                                {
                                                    refer_no = IRSD0.refer_no;
                                                    IRS.ref_no = refer_no;
                                                }
                                            }


                                            // Insert path: Dapper.Contrib's Insert returns the new
                                            // row's identity. The header must go in first so that
                                            // its id can become the detail's refer_no. If the
                                            // header insert returns 0, no detail is written and
                                            // the transaction is rolled back.
                                            if (refer_no == 0)
                                            {
                                                refer_no = con.Insert<tbl_irsaliye>(IRS, transaction);
                                                if (refer_no > 0)
                                                {
                                                    IRSD.refer_no = refer_no;
                                                    ref_no = con.Insert<tbl_irsaliye_detay>(IRSD, transaction);
                                                    if (ref_no > 0) isknowinsert = true;
                                                }
                                            }
                                            else
                                            {
                                                // Update path: both rows are overwritten with the
                                                // freshly built values, so a second run for the same
                                                // guId refreshes the note instead of adding another.
                                                con.Update<tbl_irsaliye>(IRS, transaction);
                                                con.Update<tbl_irsaliye_detay>(IRSD, transaction);

                                                isknowinsert = true;
                                            }

                                            if (isknowinsert)
                                            {
                                                // The commit comes before the weighing is marked,
                                                // because the HES update goes to the other database,
                                                // outside this transaction.
                                                transaction.Commit();

                                                Application.DoEvents();

                                                // HES=1 keeps the weighing out of the next
                                                // selection, and the ids of the written header and
                                                // detail are stored on it.
                                                r.hes = 1;
                                                r.fIsref = (int)refer_no;
                                                r.fIslIneref = (int)ref_no;

                                                try
                                                {
                                                    // A failure here is ignored and HES stays 0 in the
                                                    // database. The next run then finds the guId rows
                                                    // and takes the update path instead of inserting
                                                    // again.
                                                    sqlCon.Update(r);
                                                }
                                                catch
                                                {

                                                }

                                                // Success is both logged and shown as a tray
                                                // balloon.
                                                MemoYaz(string.Format("Irsaliye Plaka:{0}  Mak:{1}  anah:{2} işlendi", r.plk, r.mak, r.anah), string.Format("Plaka:{0}  Mak:{1}  anah:{2} işlendi", r.plk, r.mak, r.anah), true, false, sqlCon);
                                                notifyIconPrint.ShowBalloonTip(2, string.Format(" Plaka:{0}  Mak:{1}  anah:{2} işlendi", r.plk, r.mak, r.anah), "Kayıt Başarılı", ToolTipIcon.Info);
                                            }
                                            else
                                            {
                                                // This is reached when an insert returned 0, so
                                                // nothing from this weighing is kept and HES stays
                                                // 0.
                                                transaction.Rollback();
                                                MemoYaz(string.Format("HATA : Irsaliye Plaka:{0}  Mak:{1}  anah:{2} ", r.plk, r.mak, r.anah), string.Format("Hatali Plaka:{0}  Mak:{1}  anah:{2}", r.plk, r.mak, r.anah), true, false, sqlCon);
                                                notifyIconPrint.ShowBalloonTip(2, string.Format("Hatali Plaka:{0}  Mak:{1}  anah:{2}", r.plk, r.mak, r.anah), string.Format("Hatali Plaka:{0}  Mak:{1}  anah:{2}", r.plk, r.mak, r.anah), ToolTipIcon.Error);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // An error affects only this weighing. Its rows are
                                            // rolled back unless the transaction already ended, it
                                            // is logged, and the loop continues with the next weighing.
                                            if (transaction.Connection != null) transaction.Rollback();

                                            // The error is written with the weighing's plate,
                                            // receipt number and ANAH so the row can be found.
                                            MemoYaz(string.Format("HATA : Irsaliye Plaka:{0}  Mak:{1}  anah:{2} ", r.plk, r.mak, r.anah), ex.Message, true, false, sqlCon);
                                            notifyIconPrint.ShowBalloonTip(2, ex.Message, string.Format("Hatali Plaka:{0}  Mak:{1}  anah:{2}", r.plk, r.mak, r.anah), ToolTipIcon.Error);

                                        }
                                    }

                                    con.Close();
                                }

                                // Gives the form a chance to process events between weighings.
                                Application.DoEvents();

                            }
                        }
                    }

                    // Runs once the whole list has been handled.
                    Application.DoEvents();

                }
                catch (Exception ex)
                {
                    // Only failures outside the per-row handling end here, such as the selection
                    // query or the scale connection, and they stop the whole pass.
                    MemoYaz(" SendAkilli_Eirsaliye catch001:" + ex.Message, "", true);
                }

                // The end marker is logged whether or not the pass failed.
                MemoYaz("SendAkilli_Eirsaliye bitti", "", true);
            }

            // Runs even when the company-code check skipped the work.
            Application.DoEvents();

        }
        /// <summary>
        /// Builds a new list on each call, holding only "TLS v1.2", which is passed to
        /// IrsaliyeGonder as the allowed protocol names.
        /// </summary>
        private System.Collections.ArrayList CheckedSSL()
        {
            var _Checked = new System.Collections.ArrayList();
            _Checked.Add("TLS v1.2");
            return _Checked;
        }
        /// <summary>
        /// Sends each pending weighing to the Sovos despatch service. On success it stores the
        /// returned numbers on the weighing, marks it done and writes a copy into
        /// knt_emakedispatch.
        /// </summary>
        private void Sovosforiba_Eirsaliye_Gonder()
        {
            // The routine runs only when a company-code slot holds this exact value.
            if ((txtkantar.runfirmaKodu1 == "sovosforiba13")
                || (txtkantar.runfirmaKodu2 == "sovosforiba13")
                || (txtkantar.runfirmaKodu3 == "sovosforiba13")
            )
            {

                MemoYaz("SovosForiba13 başladı", "", true);

                try
                {
                    // The service URL and credentials are read once per run and shared by every
                    // weighing.
                    string tempUrl = txtkantar.clientsurl;
                    string pasword = txtkantar.clientspassword;
                    string posusr = txtkantar.clientsusername;

                    // Uses the same selection as the first route, so a weighing is sent only while
                    // HES is 0.
                    string sqlstr_1 = " SELECT ck.*, basf.ADI adisoyad\r\n" +
                                    "FROM  dbo.KNT_CIKIS ck\r\n" +
                                    "    LEFT OUTER JOIN dbo.KNT_BASF basf ON basf.KODU=ck.KULLANICIREF\r\n" +
                                    "WHERE (1=1) AND (HES=0) and (LTRIM(KASA)<>'') ORDER BY ck.ANAH  ";


                    using (var sqlCon = new SqlConnection(Baglan.connectionString()))
                    {
                        var CIKIS = sqlCon.Query<KNT_CIKIS>(sqlstr_1).ToList();
                        if ((CIKIS != null) && (CIKIS.Count > 0))
                        {

                            foreach (var r in CIKIS)
                            {
                                Application.DoEvents();

                                // Collects the error from any step for this weighing. A non-empty
                                // value produces a single log line at the end of the iteration.
                                string outErrMessage = "";

                                string guId = r.guId.Trim();
                                string islemtipi = tools.ConvertTurkishChar(r.kodu.ToLower());

                                // A fresh model is built for each weighing, so no values carry
                                // over from the previous row.
                                SovosTextModel mod = new SovosTextModel();
                                try
                                {


                                    // The PDF path is the configured folder, then plate and guId:
                                    // with folder C:\pdf, plate "AB1" and guId "x" it is
                                    // C:\pdf\AB1_x.pdf. The path is also stored as dosyadi in the
                                    // copy below.
                                    mod._fileAndPath = txtkantar.dba_pdf_konum + "\\" + r.plk.Trim() + "_" + guId.Trim() + ".pdf";
                                    mod._clientURL = txtkantar.clientsurl;
                                    // The customer is looked up by kodu2, and an empty KNT_FIRMA
                                    // stands in when none matches.
                                    var mfirma = sqlCon.QueryFirstOrDefault<KNT_FIRMA>(
                                        "SELECT TOP 1 * FROM KNT_FIRMA where KOD=@kodu2",
                                        new
                                        {
                                            kodu2 = r.kodu2.Trim()
                                        });
                                    if (mfirma == null) mfirma = new KNT_FIRMA();

                                    // The driver's name comes from gel and the customer contact
                                    // from ILGILI. Both results are indexed [0] and [1] below, and
                                    // an exception there is caught by the outer per-row catch.
                                    string[] asplit = adsoyadayir(r.gel.Trim());
                                    string[] msplit = adsoyadayir(mfirma.ILGILI.Trim());


                                    // The sender's identity, labels and address all come from the
                                    // specialcode settings rather than from the database.
                                    mod._vknTckn = txtkantar.specialcode1.Trim();   //firmavkn	
                                    mod._kullanici = posusr.Trim();
                                    mod._sifre = pasword.Trim();
                                    mod._gbEtiketi = txtkantar.specialcode2.Trim(); //gbetiketi
                                    mod._pkEtiketi = txtkantar.specialcode3.Trim(); //pketiketi

                                    // The date window covers tar2's whole day, from 00:00:00 to
                                    // 23:59:59, and the time part of tar2 is dropped.
                                    mod._baslangicDate = new DateTime(r.tar2.Year, r.tar2.Month, r.tar2.Day, 0, 0, 0);
                                    mod._bitisDate = new DateTime(r.tar2.Year, r.tar2.Month, r.tar2.Day, 23, 59, 59);
                                    mod._faturaID = null;

                                    mod._newGuid = guId;

                                    mod._urun_kodu = r.kodu1;
                                    mod._urun_adi = r.CINS.Trim();
                                    mod._miktar = r.net;
                                    // The raw net weight is sent with the fixed unit "KGM". Unlike
                                    // the first route, there is no ton conversion here.
                                    mod._birim = "KGM";

                                    mod._sofor_adi = asplit[0].Trim();
                                    mod._sofor_soyadi = asplit[1].Trim();
                                    mod._sofor_gsm = "";
                                    // The driver id comes from gIt, not from ack2 as in the first
                                    // route.
                                    mod._sofor_tckn = r.gIt.Trim();

                                    mod._plaka_no = r.plk.Trim();
                                    mod._dorse_no = r.plkdorse.Trim();
                                    mod._anah = r.anah.ToString();
                                    mod._makbuzno = r.mak.Trim();

                                    // Id, code and tax number of the sender are all set to the
                                    // same VKN setting.
                                    mod._firma._id = mod._vknTckn;
                                    mod._firma._kodu = mod._vknTckn;
                                    mod._firma._unvan = txtkantar.specialcode4.Trim();
                                    mod._firma._adres = txtkantar.specialcode5.Trim();
                                    mod._firma._vergi_daire = txtkantar.specialcode6.Trim();
                                    mod._firma._vergi_no = mod._vknTckn;

                                    mod._firma._ilkodu = txtkantar.specialcode15.Trim();
                                    // The city name is looked up from the numeric province code,
                                    // and StrToInt returns its default 0 when the setting is not a
                                    // number.
                                    mod._firma._sehiradi = tools.GetCityName(StrToInt(txtkantar.specialcode15.Trim(), 0));
                                    mod._firma._binaadi = txtkantar.specialcode13.Trim();
                                    mod._firma._postakodu = txtkantar.specialcode10.Trim();
                                    mod._firma._ilcesemtadi = txtkantar.specialcode14.Trim();
                                    mod._firma._kapino = txtkantar.specialcode12.Trim();
                                    mod._firma._caddesokak = txtkantar.specialcode13.Trim();
                                    mod._firma._sube = txtkantar.specialcode11.Trim();
                                    mod._firma._ulke = txtkantar.specialcode7.Trim();
                                    mod._firma._telefon = txtkantar.specialcode8.Trim();
                                    mod._firma._fax = "";
                                    mod._firma._eposta = txtkantar.specialcode9.Trim();
                                    mod._firma._yetkili_adi = txtkantar.specialcode19.Trim();
                                    mod._firma._yetkili_soyadi = txtkantar.specialcode20.Trim();
                                    mod._firma._websiteUri = txtkantar.specialcode16.Trim();

                                    // Customer fields are mapped from KNT_FIRMA columns: the
                                    // postal code from TIP, the branch from FIRMNAME, the country
                                    // from ACK1 and the website from ACK2.
                                    mod._musteri._id = mfirma.VERGINO.Trim();
                                    mod._musteri._kodu = mfirma.VERGINO.Trim();
                                    mod._musteri._unvan = mfirma.ACK.Trim();
                                    mod._musteri._adres = mfirma.ADR1.Trim();
                                    mod._musteri._vergi_daire = mfirma.VERGIDAIRE.Trim();
                                    mod._musteri._vergi_no = mfirma.VERGINO.Trim();
                                    mod._musteri._ilkodu = mfirma.IL.Trim();
                                    mod._musteri._sehiradi = tools.GetCityName(StrToInt(mfirma.IL.Trim(), 0));
                                    mod._musteri._binaadi = mfirma.SEMT.Trim();
                                    mod._musteri._postakodu = mfirma.TIP.Trim();
                                    mod._musteri._ilcesemtadi = mfirma.ILCE.Trim();
                                    mod._musteri._kapino = "";
                                    mod._musteri._caddesokak = mfirma.ADR2.Trim();
                                    mod._musteri._sube = mfirma.FIRMNAME.Trim();
                                    mod._musteri._ulke = mfirma.ACK1.Trim();
                                    mod._musteri._telefon = mfirma.TEL.Trim();
                                    mod._musteri._fax = "";
                                    mod._musteri._eposta = mfirma.EPOSTA.Trim();
                                    mod._musteri._yetkili_adi = msplit[0].Trim();
                                    mod._musteri._yetkili_soyadi = msplit[1].Trim();
                                    mod._musteri._websiteUri = mfirma.ACK2.Trim();

                                    // The delivery party is copied field by field from the
                                    // customer after the customer is filled, so any change to the
                                    // customer mapping also changes the delivery party.
                                    mod._sevkiyat._id = mod._musteri._id;
                                    mod._sevkiyat._kodu = mod._musteri._kodu;
                                    mod._sevkiyat._unvan = mod._musteri._unvan;
                                    mod._sevkiyat._adres = mod._musteri._adres;
                                    mod._sevkiyat._vergi_daire = mod._musteri._vergi_daire;
                                    mod._sevkiyat._vergi_no = mod._musteri._vergi_no;
                                    mod._sevkiyat._ilkodu = mod._musteri._ilkodu;
                                    mod._sevkiyat._sehiradi = mod._musteri._sehiradi;
                                    mod._sevkiyat._binaadi = mod._musteri._binaadi;
                                    mod._sevkiyat._postakodu = mod._musteri._postakodu;
                                    mod._sevkiyat._ilcesemtadi = mod._musteri._ilcesemtadi;
                                    mod._sevkiyat._kapino = mod._musteri._kapino;
                                    mod._sevkiyat._caddesokak = mod._musteri._caddesokak;
                                    mod._sevkiyat._sube = mod._musteri._sube;
                                    mod._sevkiyat._ulke = mod._musteri._ulke;
                                    mod._sevkiyat._telefon = mod._musteri._telefon;
                                    mod._sevkiyat._fax = mod._musteri._fax;
                                    mod._sevkiyat._eposta = mod._musteri._eposta;
                                    mod._sevkiyat._yetkili_adi = mod._musteri._yetkili_adi;
                                    mod._sevkiyat._yetkili_soyadi = mod._musteri._yetkili_soyadi;
                                    mod._sevkiyat._websiteUri = mod._musteri._websiteUri;


                                    try
                                    {

                                        SovosForiba.ResponseModel retModel;

                                        // With jsondisk set to "1", the model is dumped as
                                        // one-line JSON with the password masked, to
                                        // logfolder\mak_anah.txt (mak "120" and anah 45 give
                                        // 120_45.txt). Write errors are ignored so that the dump
                                        // never blocks sending.
                                        if (txtkantar.jsondisk == "1")
                                        {
                                            try
                                            {
                                                JObject jsonObj = JObject.FromObject(mod);
                                                jsonObj["_sifre"] = "***";
                                                string jsonString = jsonObj.ToString(Newtonsoft.Json.Formatting.None);
                                                System.IO.File.WriteAllText(string.Format("{0}{1}{2}_{3}.txt", txtkantar.logfolder, "\\", r.mak, r.anah), jsonString);
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }

                                        // The allowed TLS list and the scale connection are passed
                                        // along with the model.
                                        retModel = new Entegre_eirsaliyeler.SovosModel.SovosService.DespatchWebService().IrsaliyeGonder(mod, CheckedSSL(), sqlCon);

                                        // Only an exact status of "ok" counts as success. Any
                                        // other status, or no reply at all, leaves HES at 0.
                                        if ((retModel != null) && (retModel.status == "ok"))
                                        {
                                            // The returned ID, UUID, EnvUUID and CustDesID are
                                            // each stored in two columns of the weighing.
                                            r.hes = 1;
                                            r.eIrsalIye_no = retModel.ID;
                                            r.onayack = retModel.UUID;
                                            r.onaylayan = retModel.EnvUUID;
                                            r.depoack = retModel.CustDesID;
                                            r.ack13 = retModel.UUID;
                                            r.ack14 = retModel.EnvUUID;
                                            r.ack15 = retModel.CustDesID;


                                            // If this update throws, the generic catch below
                                            // records the error, HES is not written, and the row
                                            // is selected again on the next run.
                                            sqlCon.Update(r);

                                            // Mirrors the sent note and the returned number and
                                            // UUID into a local table. Both cikis_anah and
                                            // vekon_kayit_id hold the weighing's ANAH.
                                            knt_emakedispatch emakiesle = new knt_emakedispatch()
                                            {
                                                cikis_anah = r.anah,
                                                birim = mod._birim,
                                                dosyadi = mod._fileAndPath,
                                                eirsaliye_numarasi = retModel.ID,
                                                eirsaliye_uuid = retModel.UUID,
                                                gonderici_vergi_numarasi = mod._vknTckn,
                                                makbuzno = mod._makbuzno,
                                                urun_kodu = mod._urun_kodu,
                                                urun_adi = mod._urun_adi,
                                                miktar = r.net,
                                                musteri_adi = mod._musteri._unvan,
                                                musteri_adres1 = mod._musteri._adres,
                                                musteri_sokak = mod._musteri._caddesokak,
                                                musteri_eposta = mod._musteri._eposta,
                                                musteri_kent = mod._musteri._sehiradi,
                                                musteri_postakodu = mod._musteri._postakodu,
                                                musteri_semt = mod._musteri._ilcesemtadi,
                                                musteri_vergi_dairesi = mod._musteri._vergi_daire,
                                                musteri_vergi_numarasi = mod._musteri._vergi_no,
                                                nakliyeci_firma_adi = mod._sevkiyat._unvan,
                                                nakliyeci_firma_vergi_numarasi = mod._sevkiyat._vergi_no,
                                                sevk_tarihi = r.tar2,
                                                sevk_yeri_adi = mod._sevkiyat._unvan,
                                                sevk_yeri_adres1 = mod._sevkiyat._adres,
                                                sevk_yeri_il = mod._sevkiyat._sehiradi,
                                                sevk_yeri_ilce = mod._sevkiyat._ilcesemtadi,
                                                sevk_yeri_postakodu = mod._sevkiyat._postakodu,
                                                tarih = DateTime.Now,
                                                vekon_kayit_id = r.anah,
                                                aciklama_1 = guId,
                                                operator_adi = r.KULLANICIREF
                                            };

                                            // The copy is inserted after HES is already saved, so
                                            // a failure here is logged but the weighing is not
                                            // sent again.
                                            sqlCon.Insert<knt_emakedispatch>(emakiesle);


                                            MemoYaz(string.Format("Irsaliye Plaka:{0}  Mak:{1}  anah:{2} işlendi", r.plk, r.mak, r.anah), string.Format("Plaka:{0}  Mak:{1}  anah:{2} işlendi", r.plk, r.mak, r.anah), true, false, sqlCon);

                                            // The balloon is shown only when the setting is "1",
                                            // while the log line above is always written.
                                            if (txtkantar.show_balloon_tip == "1")
                                            {
                                                notifyIconPrint.ShowBalloonTip(2, "PDF :" + mod._fileAndPath, "PDF Geldi", ToolTipIcon.Info);
                                            }
                                        }
                                        else
                                        {
                                            // The error text is chosen in three cases: no reply
                                            // gives "Servis yanıt vermedi", a blank message gives
                                            // "Durum:" plus the status (status "error" gives
                                            // "Durum:error"), and otherwise the service's own
                                            // message is used.
                                            outErrMessage = retModel == null ? "Servis yanıt vermedi" : string.IsNullOrWhiteSpace(retModel.message) ? "Durum:" + retModel.status : retModel.message;
                                        }
                                    }
                                    catch (SovosForiba.CheckConnParamException checkerror)
                                    {
                                        // A parameter-check failure reports its own message.
                                        outErrMessage = checkerror.Message.Trim();
                                    }
                                    catch (System.ServiceModel.FaultException<KantarWinService.SovosServiceReference.ProcessingFault> ex3)
                                    {
                                        // FaultException<ProcessingFault> derives from
                                        // FaultException, so it must be caught before the general
                                        // fault, which would otherwise take it.
                                        outErrMessage = ex3.Detail.Message.Trim();
                                    }
                                    catch (System.ServiceModel.FaultException ex2)
                                    {
                                        outErrMessage = ex2.Message.Trim();
                                    }
                                    catch (Exception ex1)
                                    {
                                        outErrMessage = ex1.Message.Trim();
                                        // Only unexpected exceptions also write ex1.ToString() to
                                        // the log, which includes the stack trace.
                                        MemoYaz(ex1.ToString(), "", false);
                                    }
                                }
                                catch (Exception ex3os)
                                {
                                    // This catches failures while the model is being built, such
                                    // as the customer query or the name splits, before anything is
                                    // sent.
                                    outErrMessage = ex3os.Message.Trim();
                                }

                                // A failed weighing is logged once, with its plate, receipt and
                                // ANAH, and it keeps HES 0 so the next run retries it.
                                if (outErrMessage.Trim() != "")
                                {
                                    MemoYaz(string.Format("HATA Line2806: Plaka:{0}  Mak:{1}  anah:{2} error", r.plk, r.mak, r.anah), "Error:" + outErrMessage + " ", true, false, sqlCon);
                                }

                                Application.DoEvents();
                            }
                        }
                    }
                    Application.DoEvents();
                }
                catch (Exception ex)
                {
                    // The inner exception's message is added when there is one, and the
                    // null-conditional gives an empty part when there is none.
                    MemoYaz("SovosForiba13 catch01:" + ex.Message, "inner:" + ex.InnerException?.Message, true);
                }

                // The end marker is logged whether or not the run failed.
                MemoYaz("SovosForiba13 bitti", "", true);
            }
        }

        /// <summary>
        /// At start: brings the partner program's customers and materials in (GetAkilliCariStok).
        /// </summary>
        private void UpdateAkilliDB()
        {
            // Uses the same company-code check as the send routine. GetAkilliCariStok repeats it,
            // so it can also be called on its own.
            if (txtkantar.runfirmaKodu1 == "akilliprogram2025" || txtkantar.runfirmaKodu2 == "akilliprogram2025" || txtkantar.runfirmaKodu3 == "akilliprogram2025")
            {
                GetAkilliCariStok();
            }
        }

        /// <summary>
        /// Copies the partner database's customers (tbl_cari) into KNT_FIRMA and its materials
        /// (tbl_malzeme) into KNT_STOK, inserting or updating by KOD. firma_filtre and stok_filtre,
        /// when set, keep only that cari_grubu and mlz_grubu.
        /// </summary>
        private void GetAkilliCariStok()
        {
            // Returns at once unless one of the three slots holds the partner company code.
            if (txtkantar.runfirmaKodu1 != "akilliprogram2025" && txtkantar.runfirmaKodu2 != "akilliprogram2025" && txtkantar.runfirmaKodu3 != "akilliprogram2025") return;
            try
            {
                // One connection reads the partner database and the other writes the scale
                // database; Dapper opens each one for its calls.
                using (var ekCon = new SqlConnection(Baglan.EkBaglanti()))
                using (var sqlCon = new SqlConnection(Baglan.connectionString()))
                {
                    // An empty filter keeps every row, because the query's @filtre='' test is then
                    // true for all of them.
                    string firmaFiltre = txtkantar.firma_filtre.Trim(), stokFiltre = txtkantar.stok_filtre.Trim();
                    // The customer rows are read as dynamic objects, so the column names used
                    // below must match tbl_cari exactly.
                    var cariler = ekCon.Query("SELECT cari_kodu, cari_ad_unvan, vergi_dairesi, vergi_no, adres, il, ilce, telefon, eposta, yetkili FROM tbl_cari WHERE (@filtre='' OR cari_grubu=@filtre)", new { filtre = firmaFiltre }).ToList();
                    foreach (var c in cariler)
                    {
                        try
                        {
                            // An existing KNT_FIRMA with the same KOD is reused. Otherwise a new
                            // one is made and inserted below as long as its ANAH is 0.
                            var firma = sqlCon.QueryFirstOrDefault<KNT_FIRMA>("SELECT TOP 1 * FROM KNT_FIRMA WHERE KOD=@kod", new { kod = (string)c.cari_kodu }) ?? new KNT_FIRMA();
                            // NULL columns from the partner are stored as empty strings, and later
                            // code calls Trim on these fields.
                            firma.KOD = c.cari_kodu ?? "";
                            firma.ACK = c.cari_ad_unvan ?? "";
                            firma.VERGIDAIRE = c.vergi_dairesi ?? "";
                            firma.VERGINO = c.vergi_no ?? "";
                            firma.ADR1 = c.adres ?? "";
                            firma.IL = c.il ?? "";
                            firma.ILCE = c.ilce ?? "";
                            firma.TEL = c.telefon ?? "";
                            firma.EPOSTA = c.eposta ?? "";
                            firma.ILGILI = c.yetkili ?? "";
                            // ANAH 0 means the row did not come from the table, so it is inserted;
                            // any other value updates the existing row.
                            if (firma.ANAH == 0) sqlCon.Insert(firma); else sqlCon.Update(firma);
                        }
                        catch (Exception ex)
                        {
                            // A failing customer is logged with its code, and the loop moves on to
                            // the next one.
                            MemoYaz("GetAkilliCariStok cari:" + c.cari_kodu, ex.Message, true);
                        }
                    }
                    // Materials are filtered on mlz_grubu the same way as customers are on
                    // cari_grubu.
                    var malzemeler = ekCon.Query("SELECT ref_no, mlz_kodu, mlz_tanim, mlz_grubu, birim, barkod FROM tbl_malzeme WHERE (@filtre='' OR mlz_grubu=@filtre)", new { filtre = stokFiltre }).ToList();
                    foreach (var m in malzemeler)
                    {
                        try
                        {
                            var stok = sqlCon.QueryFirstOrDefault<KNT_STOK>("SELECT TOP 1 * FROM KNT_STOK WHERE KOD=@kod", new { kod = (string)m.mlz_kodu }) ?? new KNT_STOK();
                            stok.KOD = m.mlz_kodu ?? "";
                            stok.ACK = m.mlz_tanim ?? "";
                            // REF keeps the partner's ref_no, which the first route sends back as
                            // mlz_kodu. A value beyond the int range, such as 3000000000, throws
                            // here, and that material is logged and skipped.
                            stok.REF = Convert.ToInt32(m.ref_no);
                            // Group, unit and barcode fill ACK2, BIRIM and BARKOD1, the fields the
                            // first route reads for mlz_grubu, the ton check and barkod.
                            stok.ACK2 = m.mlz_grubu ?? "";
                            stok.BIRIM = m.birim ?? "";
                            stok.BARKOD1 = m.barkod ?? "";
                            // Materials are inserted or updated by the same ANAH test as
                            // customers.
                            if (stok.ANAH == 0) sqlCon.Insert(stok); else sqlCon.Update(stok);
                        }
                        catch (Exception ex)
                        {
                            // A failing material is logged with its code, and the loop continues
                            // with the next one.
                            MemoYaz("GetAkilliCariStok stok:" + m.mlz_kodu, ex.Message, true);
                        }
                    }
                    // The counts are the rows read from the partner database, including any that
                    // failed to save.
                    MemoYaz("GetAkilliCariStok cari:" + cariler.Count + " stok:" + malzemeler.Count, "", true);
                }
            }
            catch (Exception ex)
            {
                // A connection failure or a failed read of either partner table ends the whole
                // sync and is logged here.
                MemoYaz("GetAkilliCariStok catch:" + ex.Message, "", true);
            }
        }
    }
}
