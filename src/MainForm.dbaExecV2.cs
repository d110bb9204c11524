/*
 * Sends recent weighing rows from KNT_CIKIS to the UdhbDbaService web-service client and writes
 * the outcome back to the database. The method first selects rows by HES code. It then takes the
 * weighbridge number and document fields from KNT_UDHB_KANTAR_LISTESI. Next it walks every row
 * except HES 200, optionally taking camera photos, and creates or updates a measurement. Finally
 * it walks the HES 200 rows and cancels them. Each accepted measurement's barcoded PDF is saved to
 * disk and upserted into KNT_DBA_PDF. The form fields dbaDBAOk and dateCreateDelivery are shared
 * across calls: the flag blocks overlapping passes, and the date is held a day ahead while a pass
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using Dapper.Contrib.Extensions;
using Dapper;
using KantarWinService.models;
using KantarWinService.models.kantar;
using KantarWinService.models.dba;
using System.Net.Http;
using Newtonsoft.Json;
using System.Management;
using KantarWinService.Tools;
using System.Runtime.InteropServices.ComTypes;
namespace KantarWinService
{
    public partial class MainForm : Form
    {



        /// <summary>
        /// Runs one pass over pending rows. A non-blank guidstr narrows the selection to the single
        /// row with that GUID. A supplied connection is used instead of a new one, but the using
        /// block below disposes it just the same, so the caller gets back a disposed connection.
        /// Nothing happens unless a firm code is "dba". The whole pass is handed to dbaDBAExec when
        /// the IP-camera setting is not "1".
        /// </summary>
        private void dbaDBAExecV2(string guidstr = "", SqlConnection connection = null)
        {
            // Each of the three run firm code slots is compared exactly and case-sensitively, so
            // "DBA" or " dba" does not match. In that case only the trailing DoEvents runs.
            if (txtkantar.runfirmaKodu1 == "dba" || txtkantar.runfirmaKodu2 == "dba" || txtkantar.runfirmaKodu3 == "dba")
            {

                try
                {
                    // The user name always comes from the prod setting. Only the password and the
                    // service URL switch to their test values, and only when dbasystem is exactly
                    // "test"; any other value selects prod.
                    string clientsusername_ = txtkantar.dbaclientsusername_prod;
                    string clientspassword_ = txtkantar.dbasystem == "test" ? txtkantar.dbaclientspassword_test : txtkantar.dbaclientspassword_prod;
                    string clientsurl_ = txtkantar.dbasystem == "test" ? txtkantar.dbaclientsurl_test : txtkantar.dbaclientsurl_prod;

                    // This return sits inside the try with no finally, so it leaves before the
                    // tail that resets dbaDBAOk and dateCreateDelivery; neither shared field is
                    // touched on this path. Because of this exit, everything after it only runs
                    // with the camera setting equal to "1".
                    if (txtkantar.dba_ipkamera_aktif != "1")
                    {
                        dbaDBAExec(guidstr, connection);
                        return;
                    }

                    // Re-entry guard. The Application.DoEvents calls further down let queued UI
                    // events run while a pass is still in progress, so a second call can arrive
                    // mid-pass. That call returns here at once, also skipping the reset tail, and
                    // leaves the running pass to clear the flag. The flag is cleared after the
                    // outer try/catch, so an exception inside the pass still releases it.
                    if (dbaDBAOk)
                        return;
                    dbaDBAOk = true;


                    // Held one day ahead for the length of the pass. The tail moves it to five
                    // seconds after the pass ends. A call that returns through the guard leaves
                    // whatever value the running pass set.
                    dateCreateDelivery = DateTime.Now.AddDays(1);
                    MemoYaz("dbaDBAExecV2 başladı..");

                    // A failure to create the PDF folder is swallowed. Later PDF writes into this
                    // folder then fail inside their own try blocks instead of stopping the pass.
                    if (!Directory.Exists(txtkantar.dba_pdf_konum))
                    {
                        try
                        {
                            Directory.CreateDirectory(txtkantar.dba_pdf_konum);
                        }
                        catch
                        {
                        }
                    }

                    // ClearAllPools drops the pooled connections for every connection string, so
                    // this pass starts on a new physical connection.
                    SqlConnection.ClearAllPools();
                    // Dapper's Query, GetAll, Update and Insert open a closed connection for the
                    // duration of each call, so no explicit Open is needed here. The using
                    // disposes whatever conn refers to, whether it was created here or supplied by
                    // the caller.
                    using (SqlConnection conn = connection ?? new SqlConnection(Baglan.connectionString()))
                    {
                        // Optional filters are appended as extra AND clauses to the fixed WHERE
                        // below. User values travel through DynamicParameters as @GUID and
                        // @PCADI2; only the fixed clause text is concatenated into the SQL.
                        string addedWhere = "";
                        var sqlParams = new DynamicParameters();
                        if (guidstr.Trim() != "")
                        {
                            addedWhere += " AND (cks.GUID=@GUID)  ";
                            sqlParams.Add("GUID", guidstr);
                            guidstr = "";
                        }

                        // ACK4 is later sent as the loader's tax number. With this setting on,
                        // rows whose ACK4 is empty are skipped. A NULL ACK4 also fails the <>
                        // comparison in SQL, so NULL rows are skipped too.
                        if (txtkantar.dba_VergiNoGonderme.Trim() == "1")
                        {
                            addedWhere += "  AND (cks.ACK4<>'') ";
                        }

                        // When a second PC name is configured, the pass only picks up rows whose
                        // PCADI2 equals that trimmed value.
                        if (txtkantar.pcadi2.Trim() != "")
                        {
                            addedWhere += "  AND (cks.PCADI2=@PCADI2) ";
                            sqlParams.Add("PCADI2", txtkantar.pcadi2.Trim());
                        }

                        // Rows qualify when TAR2 falls in the last four days (GETDATE()-4
                        // subtracts four days), ACK is non-blank after left-trimming, and HES is
                        // 0, 9, 200, 10001 or 10002. States this method writes (1, 2, 205) are
                        // never selected again. The LEFT JOINs supply the operator name, registry
                        // number and port id, with ISNULL defaults when no joined row exists.
                        // ORDER BY ANAH fixes the processing order.
                        string sqlString = @"   SELECT cks.*, ISNULL(basf.ADISOYAD,'kantar') ADISOYAD,  ISNULL(basf.SICILNO,'11111111111') SICILNO, ISNULL(liman.LIMAN_ID, 0) LIMAN_ID
                                      FROM dbo.KNT_CIKIS cks 
                                        LEFT OUTER JOIN dbo.KNT_BASF basf ON basf.KODU=cks.KULLANICIREF
	                                    LEFT OUTER JOIN KNT_UDHB_LIMANSORGU liman ON liman.ACK=cks.ACK2
                                        WHERE (TAR2>=GETDATE()-4) and cks.HES IN (0, 9, 200, 10001, 10002) AND LTRIM(cks.ACK)<>'' " + addedWhere + " ORDER BY cks.ANAH ";
                        // The rows are read into a list before any service call. An empty list
                        // skips the client and both loops and goes straight to the reset tail.
                        var models = conn.Query<KNT_CIKIS>(sqlString, sqlParams).ToList();
                        Application.DoEvents();
                        if (models != null && models.Count > 0)
                        {
                            // One client instance serves every row in both loops and is disposed
                            // when they end. The endpoint is overridden only for a non-blank URL;
                            // otherwise the client keeps the address it was configured with.
                            using (var client = new UdhbDbaService.UdhbDbaServiceClient())
                            {
                                if (clientsurl_.Trim() != "")
                                {
                                    client.Endpoint.Address = new System.ServiceModel.EndpointAddress(clientsurl_.Trim());
                                }
                                // The credentials are set in two places: on the client's
                                // ClientCredentials, and in the wsDbaUser object that every
                                // service call below takes as its first argument.
                                client.ClientCredentials.UserName.UserName = clientsusername_;
                                client.ClientCredentials.UserName.Password = clientspassword_;
                                UdhbDbaService.wsDbaUser user = new UdhbDbaService.wsDbaUser();

                                user.kullaniciAdi = clientsusername_;
                                user.sifre = clientspassword_;
                             
                                // These are the defaults before the table lookup: kantarNo is the
                                // configured number, the document type is "YON1" and the document
                                // number is empty. If none of the three steps below finds a row,
                                // these values go to the service unchanged.
                                string kantarNo = txtkantar.dba_kantar_no.Trim();
                                string yetkiBelgeTuru = "YON1";
                                string yetkiBelgeNo = "";

                                // The whole KNT_UDHB_KANTAR_LISTESI table is loaded once and
                                // searched in memory by the three selection steps that follow.
                                List<KNT_UDHB_KANTAR_LISTESI> kantar_list = conn.GetAll<KNT_UDHB_KANTAR_LISTESI>().ToList();
                                
                                // Step one applies when a number is configured. It is matched
                                // exactly against kantar_no, which is compared untrimmed, so a
                                // stored value with padding is not found. The configured number
                                // then stays in use with the default document fields.
                                if (txtkantar.dba_kantar_no.Trim() != "")
                                {
                                    // ayarlardan kantar no var
                                    txtkantar.dba_kantar_no = kantarNo;

                                    var kntr = kantar_list.Where(x => x.kantar_no == kantarNo).FirstOrDefault();
                                    if (kntr != null)
                                    {
                                        // On a match, the trimmed table number replaces the
                                        // configured one both locally and in txtkantar. The
                                        // document number and type come from the same row.
                                        txtkantar.dba_kantar_no = kntr.kantar_no.Trim();
                                        kantarNo = kntr.kantar_no.Trim();
                                        yetkiBelgeNo = kntr.yetki_belge_no.Trim();
                                        // The document type is normalised by upper-casing,
                                        // replacing Ö with O, then trimming. A stored "yöntem1"
                                        // becomes "YONTEM1", which the checks further down turn
                                        // into "YON1".
                                        yetkiBelgeTuru = kntr.yetki_belge_turu.ToUpper().Replace('Ö', 'O').Trim();
                                    }
                                }
                                else
                                {
                                    // ayarlardan kantar no seçili değilse
                                    // listeden aktif olanı alınır
                                    var kntr = kantar_list.Where(x => x.aktif == 1).FirstOrDefault();
                                    // Step two applies only when no number is configured. The
                                    // first row with aktif equal to 1, in the order the table
                                    // returned, supplies all three values and is written back to
                                    // txtkantar.dba_kantar_no.
                                    if (kntr != null)
                                    {
                                        txtkantar.dba_kantar_no = kntr.kantar_no.Trim();
                                        kantarNo = kntr.kantar_no.Trim();
                                        yetkiBelgeNo = kntr.yetki_belge_no.Trim();
                                        yetkiBelgeTuru = kntr.yetki_belge_turu.ToUpper().Replace('Ö', 'O').Trim();
                                    }
                                }

                                // Step three runs after either branch above, whenever the number
                                // is still blank or "0". It takes the first table row. For
                                // example, with nothing configured and no row having aktif 1,
                                // kantarNo is still "" and the first row is used. An empty table
                                // leaves kantarNo blank and the document defaults in place.
                                if (kantarNo.Trim()=="" || kantarNo.Trim() == "0")
                                {
                                    // aktif kantar no seçili değilse
                                    // listenin ilk kaydı alınır
                                    var kntr = kantar_list.FirstOrDefault();
                                    if (kntr != null)
                                    {
                                        txtkantar.dba_kantar_no = kntr.kantar_no.Trim();
                                        kantarNo = kntr.kantar_no.Trim();
                                        yetkiBelgeNo = kntr.yetki_belge_no.Trim();
                                        yetkiBelgeTuru = kntr.yetki_belge_turu.ToUpper().Replace('Ö', 'O').Trim();
                                    }
                                }

                                // Two spellings are mapped to "YON1": "YONTEM1" (after the
                                // normalisation above) and "Y-1". A blank type also becomes
                                // "YON1". Any other value is sent to the service as it is.
                                if (yetkiBelgeTuru.Trim() == "YONTEM1")
                                {
                                    yetkiBelgeTuru = "YON1";
                                }
                                if (yetkiBelgeTuru == "YONTEM1")
                                {
                                    yetkiBelgeTuru = "YON1";
                                }

                                if (yetkiBelgeTuru == "Y-1")
                                {
                                    yetkiBelgeTuru = "YON1";
                                }

                                if (yetkiBelgeTuru.Trim() == "")
                                {
                                    yetkiBelgeTuru = "YON1";
                                }

                                // This is a process-wide static Dapper setting. Once set, it
                                // applies to every later Dapper mapping in the process, not only
                                // to this method. It is set after the KNT_CIKIS and kantar list
                                // queries above have already run.
                                DefaultTypeMap.MatchNamesWithUnderscores = true;

                                // First loop: every selected row except HES 200, taken from a
                                // ToList snapshot. Each row goes through photo collection, then
                                // either a new measurement (HES 0) or an update (HES 9). A row
                                // that throws is logged and the loop continues, except for the
                                // missing-front-photo case below, which ends the loop.
                                foreach (KNT_CIKIS m in models.Where(x => x.hes != 200).ToList())
                                {
                                    // Per-row photo state. pmResim collects file paths: resim1 and
                                    // resim2 from camera one, resim3 and resim4 from camera two.
                                    // resimOn and resimArka hold the bytes sent to the service and
                                    // stay null when no file could be read.
                                    byte[] resimOn = null;
                                    byte[] resimArka = null;
                                    PlakaModel pmResim = new PlakaModel();

                                    // Photos are taken only for rows still at HES 10001 or 10002,
                                    // and only when at least one camera address is set. Each
                                    // camera runs in its own try, so a failure on camera one is
                                    // logged and camera two is still tried.
                                    if (txtkantar.dba_ipkamera_aktif == "1" && (m.hes == 10001 || m.hes == 10002)) // kameradan resim çekilsin
                                    {
                                        if (txtkantar.dba_ipkamera1.Trim() != "" || txtkantar.dba_ipkamera2.Trim() != "")
                                        {
                                            // The same ResimDownload instance serves both cameras
                                            // for this row.
                                            ResimDownload rd = new ResimDownload();
                                            try
                                            {
                                                if (txtkantar.dba_ipkamera1.Trim() != "")
                                                {
                                                    // Camera one is tagged "01" and its two returned
                                                    // paths fill resim1 and resim2. A blank returned
                                                    // path leaves the earlier empty value in place.
                                                    PlakaModel pm1 = rd.DownloadAndProcessImage(txtkantar.dba_ipkamera1, txtkantar.dba_resim_konum, m.plk.Trim(), m.mak.Trim(), txtkantar.dba_ipkamera_username.Trim(), txtkantar.dba_ipkamera_password, "01", txtkantar.dba_resim_width, txtkantar.dba_resimi_height, m.hes);
                                                    if (pm1.resim1.Trim() != "")
                                                        pmResim.resim1 = pm1.resim1.Trim();
                                                    if (pm1.resim2.Trim() != "")
                                                        pmResim.resim2 = pm1.resim2.Trim();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                MemoYaz("Exception1: 1.KAMERA ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), ex.Message, true, false, conn, 0, m.anah);
                                            }
                                            try
                                            {
                                                if (txtkantar.dba_ipkamera2.Trim() != "")
                                                {
                                                    // Camera two is tagged "02". Its resim1 and resim2
                                                    // are stored as resim3 and resim4, so the back photo
                                                    // always comes from this camera.
                                                    PlakaModel pm2 = rd.DownloadAndProcessImage(txtkantar.dba_ipkamera2, txtkantar.dba_resim_konum, m.plk.Trim(), m.mak.Trim(),
                                                        txtkantar.dba_ipkamera_username.Trim(), txtkantar.dba_ipkamera_password, "02", txtkantar.dba_resim_width, txtkantar.dba_resimi_height, m.hes);
                                                    if (pm2.resim1.Trim() != "")
                                                        pmResim.resim3 = pm2.resim1.Trim();
                                                    if (pm2.resim2.Trim() != "")
                                                        pmResim.resim4 = pm2.resim2.Trim();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                MemoYaz("Exception2: 2.KAMERA ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), ex.Message, true, false, conn, 0, m.anah);
                                            }
                                        }
                                    }
                                    // No camera is used for HES 0 or 9 (update). The processed
                                    // files are looked up by plate and MAK, so plate P1 and MAK 7
                                    // give P1_7_01res.jpg and P1_7_02res.jpg. A missing file is
                                    // replaced by the resimyok.jpg placeholder under
                                    // directoryPath, so such a row always has both photo paths.
                                    if (m.hes == 0 || m.hes == 9) // daha önce elle gönderilmiş ise dosyalar var
                                    {
                                        pmResim.resim2 = System.IO.Path.Combine(txtkantar.dba_resim_konum, m.plk + "_" + m.mak + "_01res.jpg");
                                        pmResim.resim4 = System.IO.Path.Combine(txtkantar.dba_resim_konum, m.plk + "_" + m.mak + "_02res.jpg");

                                        if (!File.Exists(pmResim.resim2))
                                        {
                                            pmResim.resim2 = directoryPath + "\\images\\resimyok.jpg";
                                        }
                                        if (!File.Exists(pmResim.resim4))
                                        {
                                            pmResim.resim4 = directoryPath + "\\images\\resimyok.jpg";
                                        }

                                    }
                                    // A row with no front photo path stops the pass's first loop:
                                    // break leaves the whole foreach. This row and every later
                                    // non-200 row wait for the next pass, while the cancellation
                                    // loop below still runs. HES 0 and 9 rows always have resim2
                                    // set above, so only camera rows can stop here.
                                    if ((pmResim.resim1.Trim() + pmResim.resim2.Trim()).Trim() == "")
                                    {
                                        MemoYaz("HATA: 1.KAMERA RESIM GELMEDI  ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), "", true, false, conn, 0, m.anah);
                                        break;
                                    }
                                    try
                                    {
                                        // The front photo prefers resim2 and falls back to resim1.
                                        // A read failure is logged, resimOn stays null, and the
                                        // row is still submitted.
                                        if (pmResim.resim2.Trim() != "")
                                        {
                                            resimOn = File.ReadAllBytes(pmResim.resim2.Trim());// 02res KameraS
                                        }
                                        else
                                        {
                                            resimOn = File.ReadAllBytes(pmResim.resim1.Trim()); // 01res KameraG
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MemoYaz("Exception3665: ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), ex.Message, true, false, conn, 0, m.anah);
                                    }
                                    // Unlike the front photo, a missing back photo only logs an
                                    // error; the row continues with resimArka null. When both
                                    // paths exist, resim4 is preferred over resim3.
                                    if ((pmResim.resim3.Trim() + pmResim.resim4.Trim()).Trim() == "")
                                    {
                                        MemoYaz("HATA: 2.KAMERA RESIM GELMEDI  ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), "", true, false, conn, 0, m.anah);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (pmResim.resim4.Trim() != "")
                                            {
                                                resimArka = File.ReadAllBytes(pmResim.resim4.Trim()); //02res KameraS
                                            }
                                            else
                                            {
                                                resimArka = File.ReadAllBytes(pmResim.resim3.Trim()); // 01res KameraG
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            MemoYaz("Exception3670: ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), ex.Message, true, false, conn, 0, m.anah);
                                        }
                                    }
                                   

                                    // The camera states collapse to HES 0 in memory only, so after
                                    // the photos these rows take the new-measurement path. The
                                    // database keeps 10001 or 10002 until a successful call writes
                                    // HES 1, so a row whose call fails is photographed again on
                                    // the next pass.
                                    if (m.hes == 10001) m.hes = 0;
                                    if (m.hes == 10002) m.hes = 0;

                                    // These values are shared by the insert and update requests.
                                    // gidecegiLimanId starts from the joined LIMAN_ID, and both
                                    // plates are upper-cased and trimmed.
                                    decimal gidecegiLimanId = m.lIman_Id;
                                    string plkCekici = m.plk.ToUpper().Trim();
                                    string plkDorse = m.plkdorse.ToUpper().Trim();
                                    string tartimSaati = m.saat2.Trim();
                                    DateTime tartimTarihi = m.trh2;
                                    // The document number is the weighbridge number, the
                                    // four-digit year of TRH2 and ANAH, concatenated as text with
                                    // no separator. For kantarNo "12" and ANAH 345 it reads "12",
                                    // then the year, then "345". Every PDF download below uses
                                    // this value, except the insert path's DBA-11 case, which
                                    // replaces it.
                                    string dbaBelgeNo = kantarNo + tartimTarihi.Year.ToString() + m.anah.ToString();

                                    // LIMAN_ID is 0 when the join on ACK2 found no port row or the
                                    // row holds 0. The id is then read from a parenthesised number
                                    // in ACK2. "Port A (57)" loses its ")", splits on "(" into
                                    // "Port A " and "57", and gives 57. Without a "(" there is
                                    // only one part and the id stays 0.
                                    if (gidecegiLimanId == 0)
                                    {
                                        string[] ar = m.ack2.Replace(")", "").Trim().Split('(');
                                        if (ar.Length > 1)
                                        {
                                            gidecegiLimanId = StrToDecimal(ar[1].Replace("(", "").Trim());
                                        }
                                    }
                                   
                                    decimal tart1 = m.tart1;
                                    decimal tart2 = m.tart2;
                                    decimal net = m.net;
                                    // ACK becomes the container number. KASA becomes the container
                                    // tare and RUT the payload, both converted with StrToDecimal.
                                    // MUS and ACK4 give the loader's name and tax number.
                                    string containerNumber = m.ack.ToUpper().Trim();// konteyner no
                                    decimal konteynerDara = StrToDecimal(m.kasa.Trim());
                                    decimal konteynerPayLoad = StrToDecimal(m.rut.Trim());
                                    string yukletenUnvan = m.mus.Trim();
                                    string yukletenVergiNo = m.ack4.Trim();

                                    // tart11 ends as the larger weighing and tart22 as the
                                    // smaller, whatever order they were taken in. For tart1 15000
                                    // and tart2 40000 the values are swapped, so tart11 is 40000
                                    // and tart22 is 15000.
                                    decimal tart11 = tart1;
                                    decimal tart22 = tart2;
                                    if (tart2 > tart1)
                                    {
                                        tart11 = tart2;
                                        tart22 = tart1;
                                    }
                                    Application.DoEvents();
                                    try
                                    {
                                        // A row that already carries an fIsref from an earlier
                                        // accepted submission is moved to the update path,
                                        // whatever HES it was selected with. Such a row is
                                        // therefore never sent to the insert call again.
                                        if (m.fIsref > 0)
                                        {
                                            m.hes = 9; // önceden ıd var işlem yapma güncelle sadece
                                        }
                                        // This is where the barcoded PDF is saved: the configured
                                        // folder, then plate and container number joined by "-".
                                        // Plate P1 and container C1 give "P1-C1.pdf" in that
                                        // folder. An existing file of that name is deleted and
                                        // replaced whenever a report is written.
                                        string fileNameOn = txtkantar.dba_pdf_konum + "\\" + plkCekici + "-" + containerNumber + ".pdf";

                                        // New measurement. Success sets HES to 1 and failure
                                        // leaves it at 0, so this block and the HES 9 block below
                                        // never both run for the same row in one pass.
                                        if (m.hes == 0)
                                        {
                                            UdhbDbaService.dbaOlcumBilgileriInputv2 dbaOlcumBilgileriInput = new UdhbDbaService.dbaOlcumBilgileriInputv2();
                                            // dArac ends as the smaller weighing, because tart22
                                            // is never above tart11. With 15000 and 40000, dArac
                                            // is 15000. With a container tare of 3800, the first
                                            // vehicle's empty weight is sent as 11200.
                                            decimal dArac = tart11;
                                            if (tart11 > tart22)
                                            {
                                                dArac = tart22;
                                            }
                                            // A trailer plate equal to the tractor plate is sent
                                            // blank, so the same plate is not reported as two
                                            // vehicles.
                                            if (plkCekici.Trim() == plkDorse.Trim())
                                            {
                                                plkDorse = "";
                                            }

                                            // Filling the request has its own try. A failure here
                                            // is logged, and the partly filled request is still
                                            // sent by the next block.
                                            try
                                            {
                                                dbaOlcumBilgileriInput.arac1BosAgirlik = dArac - konteynerDara; // ÇEKİCİ KASA (KG)
                                                dbaOlcumBilgileriInput.arac1Plaka = plkCekici; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.arac2BosAgirlik = 0;
                                                dbaOlcumBilgileriInput.arac2Plaka = plkDorse; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.dbaBelgeNo = dbaBelgeNo; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.gidecegiLimanId = gidecegiLimanId; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.kantarNo = kantarNo; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.konteynerDara = konteynerDara;
                                                dbaOlcumBilgileriInput.konteynerNo = containerNumber; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.konteynerPayLoad = konteynerPayLoad; // KASA GELMEMİŞ İKİNCİ TARTIM NET TART2 (KONTENIER NET GELEN (DARA-KAPARE - KASA)
                                                // olcumSonucu adds the container tare back onto NET:
                                                // net 25000 with tare 3800 sends 28800. The second
                                                // vehicle's empty weight is always sent as 0.
                                                dbaOlcumBilgileriInput.olcumSonucu = net + konteynerDara; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.operatorAdSoyad = m.adisoyad.Trim(); // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.operatorNo = yetkiBelgeNo; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.operatorTcNo = m.sIcIlno.Trim(); // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.tartimSaati = tartimSaati; // İşaretlenmesi ZORUNLU
                                                // Only the date part of TRH2 is sent. The time
                                                // travels separately as the trimmed SAAT2 string.
                                                dbaOlcumBilgileriInput.tartimTarihi = tartimTarihi.Date; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.turu = yetkiBelgeTuru; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.yukletenUnvan = yukletenUnvan; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.yukletenVergiNo =  yukletenVergiNo; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriInput.resimOn = resimOn; //Barkod varsa ÖN kısımda, yoksa arka kısımda gözükecektir
                                                dbaOlcumBilgileriInput.resimArka = resimArka; //Barkod varsa arka kısımda, yoksa ön kısımda gözükecektir
                                            }
                                            catch (Exception ex)
                                            {
                                                MemoYaz("Exception3794: ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), ex.Message, true, false, conn, 0, m.anah);
                                            }
                                            try
                                            {
                                                // A positive udhbOlcumSonucId is the only test for
                                                // success. sonucKodu goes to ONAYACK, the id to
                                                // fIsref, and the document number to both ACK9 and
                                                // ACK19. HES 1 is saved before any PDF work, so a
                                                // later PDF failure does not undo the accepted
                                                // state, and HES 1 rows are not selected again.
                                                UdhbDbaService.dbaOlcumBilgileriSonuc dbaOlcumBilgileriSonuc = client.dbaEklev2(user, dbaOlcumBilgileriInput);
                                                if (dbaOlcumBilgileriSonuc.udhbOlcumSonucId > 0)
                                                {
                                                    m.onayack = dbaOlcumBilgileriSonuc.sonucKodu.ToString();
                                                    m.fIsref = StrToInt(dbaOlcumBilgileriSonuc.udhbOlcumSonucId.ToString());
                                                    m.ack9 = dbaBelgeNo.Trim();
                                                    m.ack19 = dbaBelgeNo.Trim();
                                                    m.hes = 1;
                                                    conn.Update<KNT_CIKIS>(m);
                                                    MemoYaz("1. HES=0 > PLAKA NO :" + m.plk.Trim() + "  UDHB_ID:" + dbaOlcumBilgileriSonuc.udhbOlcumSonucId.ToString() + " FILE=" + fileNameOn + " Tart1=[" + (dArac - konteynerDara).ToString() + "]  işlendi..", "", true, false, conn, 0, m.anah);
                                                    try
                                                    {
                                                        // The barcoded report is fetched by document number.
                                                        // Only a non-null result with sonucKodu 0 is written
                                                        // to disk here, and any file error is swallowed.
                                                        UdhbDbaService.dbaBarkodluBelgeSonuc belge = client.edkBarkodluDbaBelgeRaporIndir(user, dbaBelgeNo);
                                                        if (belge != null && belge.sonucKodu == 0)
                                                        {
                                                            try
                                                            {
                                                                if (System.IO.File.Exists(fileNameOn))
                                                                {
                                                                    System.IO.File.Delete(fileNameOn);
                                                                }
                                                                System.IO.File.WriteAllBytes(fileNameOn, belge.barkodluBelge);
                                                                if (txtkantar.show_balloon_tip == "1")
                                                                {
                                                                    notifyIconPrint.ShowBalloonTip(2, "PDF :" + fileNameOn, "PDF Geldi", ToolTipIcon.Info);
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        Application.DoEvents();
                                                        // pdf tabloya insert ediliyor.
                                                        try
                                                        {
                                                            // The KNT_DBA_PDF row is matched on document number,
                                                            // service id and ANAH together. A match keeps its
                                                            // REF and is updated; otherwise a new row is
                                                            // inserted. If the report came back null, reading
                                                            // its fields throws, the catch below logs it, and no
                                                            // PDF row is stored.
                                                            KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                            dbaPdf.REF = 0;
                                                            dbaPdf.anah = StrToInt(m.anah.ToString());
                                                            dbaPdf.plk = m.plk;
                                                            dbaPdf.pdf = belge.barkodluBelge;
                                                            dbaPdf.uhdb_Id = dbaOlcumBilgileriSonuc.udhbOlcumSonucId.ToString();
                                                            dbaPdf.hata_kod = dbaOlcumBilgileriSonuc.sonucKodu.ToString();
                                                            dbaPdf.hata_acIklama = dbaOlcumBilgileriSonuc.sonucMesaji.Trim();
                                                            dbaPdf.rapor_hata_kod = belge.sonucKodu.ToString().Trim();
                                                            dbaPdf.rapor_hata_acIklama = belge.sonucMesaji.Trim();
                                                            dbaPdf.belge_no = dbaBelgeNo;

                                                            var eskiPdf = conn.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new { BELGE_NO = dbaPdf.belge_no, UHDB_ID = dbaPdf.uhdb_Id, ANAH = dbaPdf.anah }).FirstOrDefault();
                                                            if (eskiPdf != null)
                                                            {
                                                                dbaPdf.REF = eskiPdf.REF;
                                                                conn.Update<KNT_DBA_PDF>(dbaPdf);
                                                            }
                                                            else
                                                            {
                                                                conn.Insert<KNT_DBA_PDF>(dbaPdf);
                                                            }
                                                        }
                                                        catch (Exception ex2)
                                                        {
                                                            MemoYaz(" Exception Line:2477 :" + ex2.Message, "plk:[" + m.plk + "]  anah:[" + m.anah.ToString() + "] ", true, true, conn, 0, m.anah);
                                                        }

                                                        // After a zero report code, the file is written
                                                        // again. If a run command is configured, RunCmd is
                                                        // started on a new thread, which this method does
                                                        // not wait for.
                                                        if (belge.sonucKodu.Equals(0))
                                                        {
                                                            Application.DoEvents();
                                                            if (System.IO.File.Exists(fileNameOn))
                                                            {
                                                                System.IO.File.Delete(fileNameOn);
                                                            }
                                                            System.IO.File.WriteAllBytes(fileNameOn, belge.barkodluBelge);
                                                            if (txtkantar.show_balloon_tip == "1")
                                                            {
                                                                notifyIconPrint.ShowBalloonTip(2, "PDF :" + fileNameOn, "PDF Geldi", ToolTipIcon.Info);
                                                            }
                                                            if (txtkantar.runcmd.Trim() != "")
                                                            {
                                                                Thread pdfgonder = new Thread(RunCmd);
                                                                pdfgonder.Start();
                                                            }
                                                            Application.DoEvents();
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        MemoYaz("Exception Line:2495 BARKOD HATA :" + ex.Message, "", true, true, conn, 0, m.anah);
                                                    }
                                                }
                                                else
                                                {
                                                    // Apostrophes are stripped from the service message
                                                    // before it is parsed or logged.
                                                    string SonucMesaji = dbaOlcumBilgileriSonuc.sonucMesaji.Trim().Replace("'", "").Trim();
                                                    // Result code 11 is the only failure handled
                                                    // further. GetUDHBOlcumBelgeNo reads a document
                                                    // number out of the message, and only a positive
                                                    // result is used. With zero or less, nothing is
                                                    // logged and the row keeps its database state.
                                                    if (dbaOlcumBilgileriSonuc.sonucKodu == 11)
                                                    {
                                                        // DBA-11
                                                        // DBA-11: Aynı olca bilgileri ile daha önce belge oluşturulmuştur.

                                                        long belgeNoLong = GetUDHBOlcumBelgeNo(SonucMesaji);
                                                        if (belgeNoLong > 0)
                                                        {
                                                            // The earlier document is adopted. Its number
                                                            // replaces dbaBelgeNo for the download and is stored
                                                            // in ACK9 and ACK19. fIsref is set to 0 and HES to
                                                            // 1, and the row is saved before the PDF is fetched.
                                                            // The file name is unchanged.
                                                            dbaBelgeNo = belgeNoLong.ToString().Trim();
                                                            m.onayack = dbaOlcumBilgileriSonuc.sonucKodu.ToString();
                                                            m.fIsref = 0; // id de servisten geliyor.
                                                            m.ack9 = dbaBelgeNo.Trim();
                                                            m.ack19 = dbaBelgeNo.Trim();
                                                            m.hes = 1;
                                                            conn.Update<KNT_CIKIS>(m);
                                                            try
                                                            {
                                                                UdhbDbaService.dbaBarkodluBelgeSonuc belge = client.edkBarkodluDbaBelgeRaporIndir(user, dbaBelgeNo);
                                                                if (belge != null && belge.sonucKodu == 0)
                                                                {
                                                                    try
                                                                    {
                                                                        if (System.IO.File.Exists(fileNameOn))
                                                                        {
                                                                            System.IO.File.Delete(fileNameOn);
                                                                        }
                                                                        System.IO.File.WriteAllBytes(fileNameOn, belge.barkodluBelge);
                                                                        if (txtkantar.show_balloon_tip == "1")
                                                                        {
                                                                            notifyIconPrint.ShowBalloonTip(2, "PDF :" + fileNameOn, "PDF Geldi", ToolTipIcon.Info);
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                                try
                                                                {
                                                                    // This is the same upsert as on the success path,
                                                                    // keyed on the adopted number. uhdb_Id and the error
                                                                    // fields come from this failed result, whose id was
                                                                    // not positive.
                                                                    KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                                    dbaPdf.REF = 0;
                                                                    dbaPdf.anah = StrToInt(m.anah.ToString());
                                                                    dbaPdf.plk = m.plk;
                                                                    dbaPdf.pdf = belge.barkodluBelge;
                                                                    dbaPdf.uhdb_Id = dbaOlcumBilgileriSonuc.udhbOlcumSonucId.ToString();
                                                                    dbaPdf.hata_kod = dbaOlcumBilgileriSonuc.sonucKodu.ToString();
                                                                    dbaPdf.hata_acIklama = dbaOlcumBilgileriSonuc.sonucMesaji.Trim();
                                                                    dbaPdf.rapor_hata_kod = belge.sonucKodu.ToString().Trim();
                                                                    dbaPdf.rapor_hata_acIklama = belge.sonucMesaji.Trim();
                                                                    dbaPdf.belge_no = dbaBelgeNo;

                                                                    var eskiPdf = conn.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new { BELGE_NO = dbaPdf.belge_no, UHDB_ID = dbaPdf.uhdb_Id, ANAH = dbaPdf.anah }).FirstOrDefault();
                                                                    Application.DoEvents();
                                                                    if (eskiPdf != null)
                                                                    {
                                                                        dbaPdf.REF = eskiPdf.REF;
                                                                        conn.Update<KNT_DBA_PDF>(dbaPdf);
                                                                    }
                                                                    else
                                                                    {
                                                                        conn.Insert<KNT_DBA_PDF>(dbaPdf);
                                                                    }
                                                                    Application.DoEvents();
                                                                }
                                                                catch (Exception ex2)
                                                                {
                                                                    MemoYaz("EXP11. HES=0 > PLAKA NO :" + m.plk + " anah:" + m.anah.ToString(), ex2.Message, true, false, conn, 0, m.anah);
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                MemoYaz("Exception Line:2595  HES=0 > PLAKA NO :" + m.plk + "  anah:" + m.anah.ToString(), ex.Message, true, false, conn, 0, m.anah);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Any other failure code is only logged. The row
                                                        // keeps the HES it was read with and is submitted
                                                        // again on a later pass while the selection still
                                                        // includes it.
                                                        MemoYaz("2. HES=0 > PLAKA NO :[" + m.plk + "]  ANAH=[" + m.anah.ToString() + "]  SONUC:[" + SonucMesaji + "]  KODU:" + dbaOlcumBilgileriSonuc.sonucKodu.ToString() + " FILE=" + fileNameOn + " Tart1=[" + (dArac - konteynerDara).ToString() + "] ", "", true, false, conn, 0, m.anah);
                                                    }
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                MemoYaz("Exception3996: ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), ex.Message + " inner:" + ex.InnerException?.Message, true, false, conn, 0, m.anah);
                                            }


                                        }
                                        Application.DoEvents();
                                        // A successful update writes HES 1 back; a failed one
                                        // keeps HES 9 and is submitted again on the next run while
                                        // its TAR2 is inside the four-day window of the selection.
                                        if (m.hes == 9)
                                        {
                                            try
                                            {
                                                // The update request mirrors the insert values but
                                                // carries no weighing date, time or photos. It
                                                // identifies the existing measurement by fIsref,
                                                // both inside the request and as the call's third
                                                // argument.
                                                UdhbDbaService.dbaOlcumBilgileriGuncellemeInput dbaOlcumBilgileriGuncellemeInput = new UdhbDbaService.dbaOlcumBilgileriGuncellemeInput();
                                                decimal dArac = tart11;
                                                if (tart11 > tart22)
                                                {
                                                    dArac = tart22;
                                                }

                                                if (plkCekici.Trim() == plkDorse.Trim())
                                                {
                                                    plkDorse = "";
                                                }

                                                dbaOlcumBilgileriGuncellemeInput.arac1BosAgirlik = dArac - konteynerDara; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.arac1Plaka = plkCekici; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.arac2BosAgirlik = 0;
                                                dbaOlcumBilgileriGuncellemeInput.arac2Plaka = plkDorse; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.dbaOlcumId = m.fIsref;
                                                dbaOlcumBilgileriGuncellemeInput.gidecegiLimanId = gidecegiLimanId; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.kantarNo = kantarNo; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.konteynerDara = konteynerDara;
                                                dbaOlcumBilgileriGuncellemeInput.konteynerNo = containerNumber; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.konteynerPayLoad = konteynerPayLoad; // KASA GELMEMİŞ İKİNCİ TARTIM NET TART2 (KONTENIER NET GELEN (DARA-KAPARE - KASA)
                                                dbaOlcumBilgileriGuncellemeInput.olcumSonucu = net + konteynerDara; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.operatorAdSoyad = m.adisoyad.Trim(); // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.operatorNo = yetkiBelgeNo; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.operatorTcNo = m.sIcIlno.Trim(); // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.turu = yetkiBelgeTuru; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.yukletenUnvan = yukletenUnvan; // İşaretlenmesi ZORUNLU
                                                dbaOlcumBilgileriGuncellemeInput.yukletenVergiNo = yukletenVergiNo; // İşaretlenmesi ZORUNLU


                                                // Success is again a positive udhbOlcumSonucId, and
                                                // HES 1 is saved at once. The PDF below is requested
                                                // with the composed document number, not with the
                                                // value stored in ACK9.
                                                UdhbDbaService.dbaOlcumBilgileriSonuc dbaOlcumBilgileriSonuc = client.dbaGuncelle(user, dbaOlcumBilgileriGuncellemeInput,m.fIsref); // guncelleme
                                                if (dbaOlcumBilgileriSonuc.udhbOlcumSonucId > 0)
                                                {
                                                    m.hes = 1;
                                                    conn.Update<KNT_CIKIS>(m);
                                                    MemoYaz("Line:2620. HES=9 > PLAKA NO :" + m.plk + "  UDHB_ID:" + dbaOlcumBilgileriSonuc.udhbOlcumSonucId.ToString() + " FILE=" + fileNameOn + " Tart1=[" + (dArac - konteynerDara).ToString() + "]  guncellendi..", "", true, false, conn, 0, 0);
                                                    try
                                                    {
                                                        UdhbDbaService.dbaBarkodluBelgeSonuc belge = client.edkBarkodluDbaBelgeRaporIndir(user, dbaBelgeNo);
                                                        if (belge != null && belge.sonucKodu == 0)
                                                        {
                                                            try
                                                            {
                                                                if (System.IO.File.Exists(fileNameOn))
                                                                {
                                                                    System.IO.File.Delete(fileNameOn);
                                                                }
                                                                System.IO.File.WriteAllBytes(fileNameOn, belge.barkodluBelge);
                                                                if (txtkantar.show_balloon_tip == "1")
                                                                {
                                                                    notifyIconPrint.ShowBalloonTip(2, "PDF :" + fileNameOn, "PDF Geldi", ToolTipIcon.Info);
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        Application.DoEvents();

                                                        try
                                                        {
                                                            // The same document number, service id and ANAH key
                                                            // decides between updating an existing KNT_DBA_PDF
                                                            // row and inserting a new one.
                                                            KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                            dbaPdf.REF = 0;
                                                            dbaPdf.anah = StrToInt(m.anah.ToString());
                                                            dbaPdf.plk = m.plk;
                                                            dbaPdf.pdf = belge.barkodluBelge;
                                                            dbaPdf.uhdb_Id = dbaOlcumBilgileriSonuc.udhbOlcumSonucId.ToString();
                                                            dbaPdf.hata_kod = dbaOlcumBilgileriSonuc.sonucKodu.ToString();
                                                            dbaPdf.hata_acIklama = dbaOlcumBilgileriSonuc.sonucMesaji.Trim();
                                                            dbaPdf.rapor_hata_kod = belge.sonucKodu.ToString().Trim();
                                                            dbaPdf.rapor_hata_acIklama = belge.sonucMesaji.Trim();
                                                            dbaPdf.belge_no = dbaBelgeNo;

                                                            
                                                            var eskiPdf = conn.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new { BELGE_NO = dbaPdf.belge_no, UHDB_ID = dbaPdf.uhdb_Id, ANAH = dbaPdf.anah }).FirstOrDefault();
                                                            if (eskiPdf != null)
                                                            {
                                                                dbaPdf.REF = eskiPdf.REF;
                                                                conn.Update<KNT_DBA_PDF>(dbaPdf);
                                                            }
                                                            else
                                                            {
                                                                conn.Insert<KNT_DBA_PDF>(dbaPdf);
                                                            }
                                                        }
                                                        catch (Exception ex2)
                                                        {
                                                            MemoYaz("EXP11. HES=0 > PLAKA NO :" + m.plk + " anah:" + m.anah.ToString(), ex2.Message, true, false, conn, 0, 0);
                                                        }
                                                        // This check only tests for a non-null report. Here
                                                        // the file is written and the run command started
                                                        // even when the report's own sonucKodu is not 0.
                                                        if (belge != null)
                                                        {

                                                            if (System.IO.File.Exists(fileNameOn))
                                                            {
                                                                System.IO.File.Delete(fileNameOn);
                                                            }
                                                            System.IO.File.WriteAllBytes(fileNameOn, belge.barkodluBelge);
                                                            if (txtkantar.show_balloon_tip == "1")
                                                            {
                                                                notifyIconPrint.ShowBalloonTip(2, "PDF :" + fileNameOn, "PDF Geldi", ToolTipIcon.Info);
                                                            }
                                                            if (txtkantar.runcmd.Trim() != "") {
                                                                Thread pdfgonder = new Thread(RunCmd);
                                                                pdfgonder.Start(); 
                                                            }
                                                        }
                                                        else
                                                        {
                                                            MemoYaz("Line:2674 BARKOD HATA001 :" + belge?.sonucKodu.ToString() + "  " + belge?.sonucMesaji, "", true, false, conn, 0, 0);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        MemoYaz("Line:2675 BARKOD HATA003 :" + ex.Message, "", true, false, conn, 0, 0);
                                                    }
                                                }
                                                else
                                                {
                                                    // Every failed update is logged before the code is
                                                    // looked at. The row is not saved in this branch.
                                                    string SonucMesaji = dbaOlcumBilgileriSonuc.sonucMesaji.Trim().Replace("'", "").Trim();
                                                    MemoYaz("4. HES=9 > PLAKA NO :[" + m.plk + "]  ANAH=[" + m.anah.ToString() + "]  SONUC:[" + SonucMesaji + "]  KODU:" + dbaOlcumBilgileriSonuc.sonucKodu.ToString() + " FILE=" + fileNameOn + "  Guncelleme", "", true, false, conn, 0, 0);


                                                    // For code 11 only the report is fetched and stored.
                                                    // Unlike the insert path, no document number is read
                                                    // from the message, and the composed number is used
                                                    // for the download.
                                                    if (dbaOlcumBilgileriSonuc.sonucKodu == 11)
                                                    {
                                                        // DBA-11
                                                        // DBA-11: Aynı olca bilgileri ile daha önce belge oluşturulmuştur.
                                                        try
                                                        {
                                                            UdhbDbaService.dbaBarkodluBelgeSonuc belge = client.edkBarkodluDbaBelgeRaporIndir(user, dbaBelgeNo);
                                                            if (belge != null && belge.sonucKodu == 0)
                                                            {
                                                                try
                                                                {
                                                                    if (System.IO.File.Exists(fileNameOn))
                                                                    {
                                                                        System.IO.File.Delete(fileNameOn);
                                                                    }
                                                                    System.IO.File.WriteAllBytes(fileNameOn, belge.barkodluBelge);
                                                                    if (txtkantar.show_balloon_tip == "1")
                                                                    {
                                                                        notifyIconPrint.ShowBalloonTip(2, "PDF :" + fileNameOn, "PDF Geldi", ToolTipIcon.Info);
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                            Application.DoEvents();

                                                            try
                                                            {
                                                                KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                                dbaPdf.REF = 0;
                                                                dbaPdf.anah = StrToInt(m.anah.ToString());
                                                                dbaPdf.plk = m.plk;
                                                                dbaPdf.pdf = belge.barkodluBelge;
                                                                dbaPdf.uhdb_Id = dbaOlcumBilgileriSonuc.udhbOlcumSonucId.ToString();
                                                                dbaPdf.hata_kod = dbaOlcumBilgileriSonuc.sonucKodu.ToString();
                                                                dbaPdf.hata_acIklama = dbaOlcumBilgileriSonuc.sonucMesaji.Trim();
                                                                dbaPdf.rapor_hata_kod = belge.sonucKodu.ToString().Trim();
                                                                dbaPdf.rapor_hata_acIklama = belge.sonucMesaji.Trim();
                                                                dbaPdf.belge_no = dbaBelgeNo;

                                                                var eskiPdf = conn.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new { BELGE_NO = dbaPdf.belge_no, UHDB_ID = dbaPdf.uhdb_Id, ANAH = dbaPdf.anah }).FirstOrDefault();
                                                                if (eskiPdf != null)
                                                                {
                                                                    dbaPdf.REF = eskiPdf.REF;
                                                                    conn.Update<KNT_DBA_PDF>(dbaPdf);
                                                                }
                                                                else
                                                                {
                                                                    conn.Insert<KNT_DBA_PDF>(dbaPdf);
                                                                }
                                                            }
                                                            catch (Exception ex2)
                                                            {
                                                                MemoYaz("EXP11. HES=0 > PLAKA NO :" + m.plk + " anah:" + m.anah.ToString(), ex2.Message, true, false, conn, 0, 0);
                                                            }
                                                            // A non-zero report code is logged with its message
                                                            // and the PDF bytes, and no file is written.
                                                            if (belge.sonucKodu.Equals(0))
                                                            {

                                                                if (System.IO.File.Exists(fileNameOn))
                                                                {
                                                                    System.IO.File.Delete(fileNameOn);
                                                                }
                                                                System.IO.File.WriteAllBytes(fileNameOn, belge.barkodluBelge);
                                                                if (txtkantar.show_balloon_tip == "1")
                                                                {
                                                                    notifyIconPrint.ShowBalloonTip(2, "PDF :" + fileNameOn, "PDF Geldi", ToolTipIcon.Info);
                                                                }
                                                                if (txtkantar.runcmd.Trim() != "")
                                                                {
                                                                    Thread pdfgonder = new Thread(RunCmd);
                                                                    pdfgonder.Start();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                MemoYaz("Line:2747 else :" + belge.sonucKodu.ToString() + "  " + belge.sonucMesaji + "  " + belge.barkodluBelge?.ToString(), m.plk + " anah:" + m.anah.ToString(), true, false, conn, 0, 0);
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            MemoYaz("Line:2752 Exception  PLK:" + m.plk + " anah:" + m.anah.ToString(), ex.Message, true, false, conn, 0, 0);
                                                        }
                                                    }
                                                }

                                            }
                                            catch (Exception ex)
                                            {
                                                MemoYaz("Exception4216: ANAH:[" + m.anah.ToString() + "]  PLAKANO :" + m.plk.Trim(), ex.Message, true, false, conn, 0, m.anah);
                                            }


                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MemoYaz("Bakanliğa Servis Hata : " + ex.Message, "", true, false, conn, 0, m.anah);
                                    }
                                    // Between rows the UI gets to process messages and the thread
                                    // pauses 50 ms, so 40 rows add at least two seconds to a pass.
                                    Application.DoEvents();
                                    Thread.Sleep(50);
                                }

                                // Second loop: HES 200 rows are cancelled after all other rows. It
                                // uses the weighbridge number chosen above, and the row's fIsref
                                // as the measurement id sent to the service.
                                foreach (KNT_CIKIS model in models.Where(x => x.hes == 200).ToList())
                                {
                                    MemoYaz("Bakanliğa İptal İşlemi ", "", true, false, conn);
                                    try
                                    {
                                        UdhbDbaService.dbaIptalBilgileriInput dbaIptalBilgileriInput = new UdhbDbaService.dbaIptalBilgileriInput();
                                        dbaIptalBilgileriInput.kantarNo = kantarNo;
                                        dbaIptalBilgileriInput.operatorTcNo = model.sIcIlno.Trim();
                                        dbaIptalBilgileriInput.operatorAdSoyad = model.adisoyad.Trim();
                                        dbaIptalBilgileriInput.udhbOlcumSonucId = model.fIsref;
                                        Application.DoEvents();
                                        UdhbDbaService.dbaBelgeIptalSonuc dbaBelgeIptalSonuc = client.dbaBelgeIptal(user, dbaIptalBilgileriInput);

                                        MemoYaz("İptal Servis sonucKodu:[" + dbaBelgeIptalSonuc.sonucKodu.ToString() + "]  sonucMesaji:[" + dbaBelgeIptalSonuc.sonucMesaji + "] ", " anah:[" + model.anah.ToString() + "]  plk:[" + model.plk + "]  udhbOlcumSonucId:[" + dbaBelgeIptalSonuc.udhbOlcumSonucId.ToString() + "]", true, false, conn, 0, model.anah);

                                        // Result code 0 means the document was cancelled: fIsref
                                        // takes the returned id, ACK9 and ACK19 are cleared, and
                                        // HES becomes 2. Any other code sets HES 205. Neither
                                        // value is selected again, so each row gets one
                                        // cancellation attempt; an exception leaves HES 200, and
                                        // the row is tried on the next pass.
                                        if (dbaBelgeIptalSonuc != null && dbaBelgeIptalSonuc.sonucKodu == 0)
                                        {
                                            model.onayack = dbaBelgeIptalSonuc.sonucKodu.ToString();
                                            model.fIsref = StrToInt(dbaBelgeIptalSonuc.udhbOlcumSonucId.ToString());
                                            model.ack9 = "";
                                            model.ack19 = "";
                                            model.hes = 2;
                                            conn.Update<KNT_CIKIS>(model);
                                        }
                                        else
                                        {
                                            model.hes = 205;
                                            conn.Update(model);
                                        }
                                        // The balloon repeats the service's code, message and id
                                        // for this row whether the cancellation succeeded or not.
                                        if (txtkantar.show_balloon_tip == "1")
                                        {
                                            notifyIconPrint.ShowBalloonTip(2, "İptal Servis sonucKodu:[" + dbaBelgeIptalSonuc.sonucKodu.ToString() + "]  sonucMesaji:[" + dbaBelgeIptalSonuc.sonucMesaji + "] ", " anah:[" + model.anah.ToString() + "]  plk:[" + model.plk + "]  udhbOlcumSonucId:[" + dbaBelgeIptalSonuc.udhbOlcumSonucId.ToString() + "]", ToolTipIcon.Warning);
                                        }
                                        Application.DoEvents();
                                    }
                                    catch (Exception ex)
                                    {
                                        MemoYaz("İptal Servis Exception:[" + ex.Message + "]  ", " anah:[" + model.anah.ToString() + "]  plk:[" + model.plk + "]  udhbOlcumSonucId:[" + model.fIsref.ToString() + "]  belgeNo:[" + model.ack9 + "]", true, false, conn, 0, model.anah);
                                    }

                                }

                            }
                        }
                    }// using conn
                }
                catch (Exception ex3)
                {
                    // Errors outside the per-row catches, such as a failed query, client setup or
                    // kantar table load, end the pass here. Execution then falls through to the
                    // reset tail.
                    MemoYaz("dbaDBAExecV2 catch 1:" + ex3.Message, "", true, true);
                }
                // This tail runs after normal completion and after the outer catch, but not after
                // the early returns above. dateCreateDelivery moves to five seconds from now, its
                // HH:mm appears in the log, and dbaDBAOk is cleared so the next call can run a
                // pass.
                dateCreateDelivery = DateTime.Now.AddSeconds(5);

                Application.DoEvents();
                MemoYaz("dbaDBAExecV2 bitiş  Run:[" + dateCreateDelivery.ToString("HH:mm") + "]   ");
                dbaDBAOk = false;
            }
            Application.DoEvents();
        }
    } // MainForm
} // KantarWinService namespace
