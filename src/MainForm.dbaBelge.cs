/*
 * Downloads barcoded documents for recent exit rows from the ministry DBA web service, then emails
 * the saved PDFs to customers. It also routes the periodic job to whichever company routines are
 * configured. UDHB_Bakanlik_GetBelgeAllDownload writes each document as "plate-container.pdf"
 * under dba_pdf_konum and sets HES=1 on the row. dbaEpostaGonder then picks rows with HES=1 and
 * VERM_DK=0, finds the same file by the same naming pattern, mails it and sets VERM_DK=1. A row is
 * only emailed after its file has been downloaded, and each row is sent at most once. Both
 * routines share the form's eposta settings object and log through MemoYaz.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using KantarWinService.models;
using KantarWinService.Tools;
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO.Compression;
using KantarWinService.UdhbDbaService;
using System.ServiceModel;
using KantarWinService.models.kantar;
using SearchOption = System.IO.SearchOption;
using System.Data.SqlTypes;

namespace KantarWinService
{
    public partial class MainForm : Form
    {
        #region eposta
        /// <summary>
        /// Runs only when one of the three configured company codes, after trimming, is "dba". It
        /// also needs eposta to have a provider, user name and password set; otherwise it logs and
        /// leaves.
        /// </summary>
        private void dbaEpostaGonder()
        {
            bool epostagonder = false;
            if (txtkantar.runfirmaKodu1.Trim() == "dba") epostagonder = true;
            if (txtkantar.runfirmaKodu2.Trim() == "dba") epostagonder = true;
            if (txtkantar.runfirmaKodu3.Trim() == "dba") epostagonder = true;
            if (epostagonder == false) return;

            if (eposta == null || eposta._firma == null || eposta._firma == "" || eposta._username == "" || eposta._password == "")
            {
                MemoYaz("dbaEpostaGonder çıkış..", "", true);
                return;
            }

            string pdfFilePath = txtkantar.dba_pdf_konum;

            // Selects rows that are downloaded (HES=1), not yet mailed (VERM_DK=0) and have a
            // non-blank ACK. TAR2 must fall within the last five days, since GETDATE()-5 subtracts
            // five days. Older unsent rows are never retried.
            string sqlStr = "  SELECT cks.* FROM dbo.KNT_CIKIS cks WHERE (cks.HES=1) AND (LTRIM(ACK)<>'')  AND (VERM_DK=0) AND (TAR2>=GETDATE()-5) ORDER BY cks.ANAH ";
          
            // Drops every pooled connection, so the connection below is opened fresh rather than
            // reused.
            SqlConnection.ClearAllPools();

            using (var cn = new SqlConnection(Baglan.connectionString()))
            {
                try
                {
                    MemoYaz("Bakanlıktan gelen PDF gönderiliyor..", "", true, false, cn, 0, 0);

                    List<KNT_CIKIS> results = cn.Query<KNT_CIKIS>(sqlStr).ToList();
                    // Each row has its own try, so a failing row is logged and the loop moves on
                    // to the next one.
                    foreach (var item in results)
                    {
                        try
                        {
                            string ack = item.ack.Trim();

                            // Uses the same name pattern as the download routine. For example, plk
                            // "34AB12" and ack "ABCU1234567" give
                            // "<dba_pdf_konum>\34AB12-ABCU1234567.pdf". A missing file skips the
                            // row silently, so it stays unsent and comes back on the next run.
                            string pdffile = pdfFilePath + "\\" + item.plk + "-" + ack + ".pdf";
                            if (File.Exists(pdffile))
                            {
                                // Only the "yandex" provider is handled, and it needs a non-blank
                                // address, user and password. With any other provider the row
                                // stays VERM_DK=0.
                                if (eposta._firma.Trim() == "yandex" && eposta._address.Trim() != "" && eposta._password.Trim() != "" && eposta._username.Trim() != "")
                                {
                                    string epostaKime = "";
                                    // Recipients come from the first KNT_KOD row in group 3 whose
                                    // ACK equals the trimmed customer name (MUS).
                                    KNT_KOD kod = cn.QueryFirstOrDefault<KNT_KOD>("SELECT TOP 1 * FROM  dbo.KNT_KOD WHERE (GRUP=3) AND (ACK=@ack)", new { ack = item.mus.Trim() });
                                    if (kod != null && kod.anah > 0)
                                    {
                                        string ozelkod1 = kod.ozelkod1.Trim();
                                        string ozelkod2 = kod.ozelkod2.Trim();
                                        string ozelkod3 = kod.ozelkod3.Trim();


                                        string[] ozelkods = ozelkod1.Split('@');
                                        if (ozelkods.Length > 1)
                                        {
                                            epostaKime += ozelkod1 + ";";
                                        }
                                        ozelkods = ozelkod2.Split('@');
                                        if (ozelkods.Length > 1)
                                        {
                                            epostaKime += ozelkod2 + ";";
                                        }
                                        ozelkods = ozelkod3.Split('@');
                                        if (ozelkods.Length > 1)
                                        {
                                            epostaKime += ozelkod3 + ";";
                                        }
                                    }

                                    // Without any address nothing is sent, and the row remains
                                    // eligible for the next run.
                                    if (epostaKime.Trim() != "")
                                    {
                                        // eposta is a shared form field, so subject, body,
                                        // attachment and recipients are overwritten for every
                                        // message.
                                        eposta._subject = "DBA Belgesi";
                                        eposta._header = item.plk+" " + item.tar2.ToString("dd.MM.yyyy")+" DBA belgeniz.";
                                        eposta._body = "Sn." + item.mus.Trim()+Environment.NewLine
                                            +"PlakaNo.....:"+item.plk+ " " + Environment.NewLine
                                            + "Tarih.......:" + item.tar2.ToString("dd.MM.yyyy") + Environment.NewLine
                                            + "KonteynerNo.:" + ack + " " + Environment.NewLine
                                            + " ait belgeniz ektedir.";
                                        eposta._fileName = pdffile;
                                        eposta._kime = epostaKime;

                                        // Only the text "ok", compared case-insensitively, counts
                                        // as delivered. VERM_DK is then set to 1 and the entity is
                                        // written back, which drops it from later queries. Any
                                        // other result is logged and the row is left as it was.
                                        string snc = tools.EpostaYandex(eposta);
                                        if (snc.ToLower() == "ok")
                                        {
                                            MemoYaz("PDF eposta:" + pdffile, "", true, false, cn, 0, 0);
                                            item.verm_dk = 1;
                                            cn.Update(item);
                                        }
                                        else
                                            MemoYaz("PDF epostaHata:" + snc, "", true, false, cn, 0, 0);
                                    }
                                }
                            }                                                       
                        }
                        catch (Exception ex)
                        {
                            // Per-row failures, such as a null ozelkod field or a send error, land
                            // here without stopping the other rows.
                            MemoYaz("PDF eposta Exception2:" + ex.Message, "Hata:" + ex.Message, true, false, cn, 0, 0);
                        }
                    }
                    MemoYaz("Bakanlıktan PDF eposta tamamlandı..", "", true, false, cn, 0, 0);
                }
                catch (Exception ex)
                {
                    // Catches failures of the main query itself; when that happens no row is
                    // processed.
                    MemoYaz("PDF eposta Exception1:" + ex.Message, "Hata:" + ex.Message, true, false, cn, 0, 0);
                }

            }
        }
        #endregion

        #region DBA UDHB - Ana Job
        /// <summary>
        /// Checks each job's code against all three slots with an exact comparison, without
        /// trimming. More than one job can run, in the fixed order monisap, dba, akilliprogram2025.
        /// </summary>
        private void GetInfo()
        {
            if (txtkantar.runfirmaKodu1 == "monisap_gratis" || txtkantar.runfirmaKodu2 == "monisap_gratis" || txtkantar.runfirmaKodu3 == "monisap_gratis")
            {
                MoniSapGetOrders();
            }

            if (txtkantar.runfirmaKodu1 == "dba" || txtkantar.runfirmaKodu2 == "dba" || txtkantar.runfirmaKodu3 == "dba")
            {
                dbaGetInfo();
            }

            if (txtkantar.runfirmaKodu1 == "akilliprogram2025" || txtkantar.runfirmaKodu2 == "akilliprogram2025" || txtkantar.runfirmaKodu3 == "akilliprogram2025")
            {
                GetAkilliCariStok();
            }
        }

        /// <summary> UDHB tablolar ==> KNT_UDHB_LIMANSORGU,KNT_UDHB_LIMANSORGUDETAY,KNT_UDHB_LIMANSORGUCARI,KNT_UDHB_MIGRASYONCARILER</summary>
        private void UDHB_Bakanlik_GetBelgeAllDownload()
        {
            // The whole download runs only when a slot holds exactly "dba".
            if (txtkantar.runfirmaKodu1 == "dba" || txtkantar.runfirmaKodu2 == "dba" || txtkantar.runfirmaKodu3 == "dba")
            {
                MemoYaz(" UDHB_Bakanlik_BelgeAllDownload start ", "", true);

                // The user name always comes from the prod setting. The password and URL switch to
                // their test values only when dbasystem is "test".
                string dbaclientsusername = txtkantar.dbaclientsusername_prod;
                string dbaclientspassword = txtkantar.dbasystem == "test" ? txtkantar.dbaclientspassword_test : txtkantar.dbaclientspassword_prod;
                string dbaclientsurl = txtkantar.dbasystem == "test" ? txtkantar.dbaclientsurl_test : txtkantar.dbaclientsurl_prod;
                string addedWhere = "";

                SqlConnection.ClearAllPools();
                using (var cn = new SqlConnection(Baglan.connectionString()))
                {
                    try
                    {
                        Application.DoEvents();

                        // When the flag is "1", rows with an empty ACK4 are left out.
                        if (txtkantar.dba_VergiNoGonderme.Trim() == "1")
                        {
                            addedWhere += "  AND (cks.ACK4<>'') ";
                        }

                        // The @pcadi2 parameter is always passed, but it is only referenced when
                        // this clause is added for a non-blank pcadi2.
                        if (txtkantar.pcadi2.Trim() != "")
                        {
                            addedWhere += "  AND (cks.PCADI2=@pcadi2) ";
                        }

                        // Has no HES filter, so rows from the last four days are fetched again on
                        // every run even after a successful download, and their files are
                        // rewritten. The joins default the user fields and LIMAN_ID when no match
                        // exists.
                        string sqlStr = "   SELECT cks.*, ISNULL(basf.ADISOYAD,'kantar') ADISOYAD,  ISNULL(basf.SICILNO,'11111111111') SICILNO, ISNULL(liman.LIMAN_ID, 0) LIMAN_ID\r\n" +
                                      "                                      FROM dbo.KNT_CIKIS cks \r\n" +
                                      "                                        LEFT OUTER JOIN dbo.KNT_BASF basf ON basf.KODU=cks.KULLANICIREF\r\n" +
                                      "\t                                    LEFT OUTER JOIN KNT_UDHB_LIMANSORGU liman ON liman.ACK=cks.ACK2\r\n" +
                                      "                                        WHERE (TAR2>=GETDATE()-4) AND LTRIM(cks.ACK)<>'' " + addedWhere + " ORDER BY cks.ANAH ";
                        List<KNT_CIKIS> results = cn.Query<KNT_CIKIS>(sqlStr, new { pcadi2 = txtkantar.pcadi2.Trim() }).ToList();
                        if (results != null && results.Count > 0)
                        {
                            // Disposing the client at the end of the using block closes the
                            // channel. Without a configured URL, the endpoint from the application
                            // configuration is used.
                            using (UdhbDbaServiceClient client = new UdhbDbaServiceClient())
                            {
                                if (dbaclientsurl.Trim() != "")
                                {
                                    client.Endpoint.Address = new EndpointAddress(dbaclientsurl.Trim());//bakanlikdan gelen dba urlwsdl
                                }
                                // Credentials go both into the WCF client and into the wsDbaUser
                                // object sent with each request.
                                client.ClientCredentials.UserName.UserName = dbaclientsusername;
                                client.ClientCredentials.UserName.Password = dbaclientspassword;


                                UdhbDbaService.wsDbaUser appUser = new UdhbDbaService.wsDbaUser();
                                appUser.kullaniciAdi = dbaclientsusername;
                                appUser.sifre = dbaclientspassword;

                                foreach (var item in results)
                                {
                                    string ack = item.ack.ToUpper().Trim();
                                    string plk = item.plk.Trim();
                                    // ACK9 holds the document number that is passed to the service
                                    // for this row.
                                    string belgeNo = item.ack9.Trim();

                                    // This file name is the one dbaEpostaGonder later looks for,
                                    // so both patterns must stay in step.
                                    string pdffile = txtkantar.dba_pdf_konum + "\\" + plk + "-" + ack + ".pdf";
                                    MemoYaz("PLAKA NO :" + plk + "  DBA_BELGE=" + pdffile + "  KONTY=" + ack, "", true, false, cn, 0, 0);

                                    #region try2
                                    try
                                    {
                                        Application.DoEvents();

                                        string sonucMesaji = "";

                                        // The menu runs this on the UI thread, where a WCF call under Mono can hang
                                        // until its timeout; the call itself goes to a pool thread.
                                        dbaBarkodluBelgeSonuc dbaBarkodluBelgeSonuc = System.Threading.Tasks.Task.Run(() => client.edkBarkodluDbaBelgeRaporIndir(appUser, belgeNo)).GetAwaiter().GetResult();
                                        // The service message is kept so it can be logged when no
                                        // document bytes come back.
                                        if (dbaBarkodluBelgeSonuc != null)
                                        {
                                            sonucMesaji = dbaBarkodluBelgeSonuc.sonucMesaji;
                                        }

                                        #region try3

                                        try
                                        {
                                            // A non-empty byte array counts as a delivered
                                            // document, whatever sonucKodu says.
                                            if (dbaBarkodluBelgeSonuc.barkodluBelge.Length > 0)
                                            {
                                                MemoYaz("PLAKA NO :" + item.plk.Trim() + "  UDHB_ID:" + dbaBarkodluBelgeSonuc.sonucKodu.ToString() + " FILE=" + pdffile + " işlendi..", "", true, false, cn, 0, item.anah);

                                                #region try4

                                                try
                                                {
                                                    // Any existing copy is removed before the new bytes
                                                    // are written, so the file always holds the latest
                                                    // download.
                                                    if (File.Exists(pdffile))
                                                    {
                                                        File.Delete(pdffile);
                                                    }
                                                    File.WriteAllBytes(pdffile, dbaBarkodluBelgeSonuc.barkodluBelge);
                                                    // The tray balloon appears only when
                                                    // show_balloon_tip is "1". A failure here also skips
                                                    // the row update through the catch below.
                                                    if (txtkantar.show_balloon_tip == "1")
                                                    {
                                                        notifyIconPrint.ShowBalloonTip(2, "PDF :" + pdffile, "PDF Geldi", ToolTipIcon.Info);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Without the file the row is not marked as downloaded.
                                                    MemoYaz("HATA: PLAKA NO :" + item.plk.Trim() + " FILE=" + pdffile + " yazılamadı", ex.Message, true, false, cn, 0, item.anah);
                                                    continue;
                                                }

                                                #endregion try4

                                                // Stores the service result code and document number
                                                // on the row. HES=1 makes the row eligible for the
                                                // email routine.
                                                item.onayack = dbaBarkodluBelgeSonuc.sonucKodu.ToString();//udhb_id
                                                item.fIsref = StrToInt(belgeNo.Trim(), 0);
                                                item.ack9 = belgeNo.Trim();
                                                item.ack19 = belgeNo.Trim();
                                                item.hes = 1; //pdf geldi, dosya olarak olustu
                                                // Reached only after the file write succeeded.
                                                cn.Update(item);
                                            }
                                            else
                                            {
                                                // An empty document leaves the row unchanged, so it
                                                // is requested again on the next run while it is
                                                // still within four days.
                                                MemoYaz("HATA: PLAKA NO :" + item.plk.Trim() + "  sonucKodu:" + dbaBarkodluBelgeSonuc.sonucKodu.ToString() + " sonucMesaji=" + sonucMesaji + " hata geldi..", "", true, false, cn, 0, item.anah);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Catches failures while handling the result, such as
                                            // a missing barkodluBelge, or a failed update.
                                            MemoYaz(" Exception Line:3886 :" + ex.Message, "plk:[" + item.plk + "]  anah:[" + item.anah.ToString() + "] ", true, false, cn, 0, item.anah);
                                        }

                                        #endregion try3
                                    }
                                    catch (Exception ex)
                                    {
                                        // Catches failures of the service call for this row; the
                                        // loop continues with the next row.
                                        MemoYaz(" Exception Line:3901 :" + ex.Message, "plk:[" + item.plk + "]  anah:[" + item.anah.ToString() + "] ", true, false, cn, 0, item.anah);
                                    }

                                    #endregion try2

                                }
                            }
                        }


                        Application.DoEvents();
                    }
                    catch (Exception ex)
                    {
                        // Reached when the query or the client setup fails, which ends the run for
                        // all rows.
                        MemoYaz(" Exception Line:3908 :" + ex.Message, "", true, false, cn, 0, 0);
                    }

                }
                // Logged even after an exception above, because it sits outside the try.
                MemoYaz(" UDHB_Bakanlik_BelgeAllDownload Bitti ", "", true);
            }


        }
        #endregion
    }
}
