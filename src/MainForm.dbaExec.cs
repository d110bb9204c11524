/*
 * Sends recent KNT_CIKIS rows to the WCF client UdhbDbaService and stores the barcoded documents
 * it returns, both as PDF files in the configured folder and as rows in KNT_DBA_PDF. dbaDBAExec
 * reads its settings from txtkantar, selects rows whose HES is 0 or 9, and picks one
 * KNT_UDHB_KANTAR_LISTESI row for kantarNo. It then walks the rows in ANAH order: HES 0 rows go
 * through dbaEkle, HES 9 rows through dbaGuncelle, and each accepted row is written back with HES
 * 1 so later runs skip it. The form-level dbaDBAOk flag and dateCreateDelivery are set at the
 * start of a run and reset at its end. Application.DoEvents is called throughout so the window
 * keeps processing messages between blocking calls, and per-row failures are logged through
 * MemoYaz before the loop moves on.
 */
using System;
using System.IO;
using System.Timers;
using System.Threading;
using System.Net.Security;
using System.Net.Http.Headers;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Data;
using Dapper;
using Dapper.Contrib.Extensions;
using System.ServiceModel;
using KantarWinService.models.kantar;
using KantarWinService.models.dba;
namespace KantarWinService
{
    public partial class MainForm : Form
    {
        #region "DBA10.03.2025 SİSTEM"
        /// <summary>
        /// When guidstr is not blank, the selection is narrowed to the one row with that GUID. When
        /// connection is given, it is used instead of a new one built from
        /// Baglan.connectionString(). Both have defaults, so the method can also process every
        /// pending row with its own connection.
        /// </summary>
        private void dbaDBAExec(string guidstr = "", SqlConnection connection = null)
        {
            bool dbaOK = false;
            // The run is enabled when any one of the three runfirmaKodu settings equals "dba"
            // after trimming. The checks only ever set the flag to true, so their order does not
            // matter.
            if (this.txtkantar.runfirmaKodu1.Trim() == "dba") dbaOK = true;
            if (this.txtkantar.runfirmaKodu2.Trim() == "dba") dbaOK = true;
            if (this.txtkantar.runfirmaKodu3.Trim() == "dba") dbaOK = true;
            // This return comes before the start log, so a disabled configuration leaves no
            // MemoYaz entry.
            if (!dbaOK) return;
            MemoYaz("dbaDBAExec başladı..", "", true, false, null, 0, 0);
            try
            {
                // The user name is always read from the prod setting. Password and URL switch on
                // dbasystem: exactly "test" picks the test values, and any other value, including
                // blank, picks prod.
                string wskUserName = this.txtkantar.dbaclientsusername_prod;
                string wskpassword = (this.txtkantar.dbasystem == "test" ? this.txtkantar.dbaclientspassword_test : this.txtkantar.dbaclientspassword_prod);
                string dbaUrl = (this.txtkantar.dbasystem == "test" ? this.txtkantar.dbaclientsurl_test : this.txtkantar.dbaclientsurl_prod);
                // The V2 path is taken before dbaDBAOk is checked or set. Returning from inside
                // the try also skips the closing lines of the method, so on this path
                // dateCreateDelivery is not changed, no end log is written and dbaDBAOk keeps its
                // value.
                if (this.txtkantar.dba_ipkamera_aktif == "1")
                {
                    dbaDBAExecV2(guidstr, connection);
                    return;
                }

                // dbaDBAOk makes a second call return at once while a run is in progress,
                // including a call reached from a handler that runs during one of the DoEvents
                // calls below. This early return leaves the flag true, so the run that set it is
                // the one that clears it at the end.
                if (dbaDBAOk) return;
                dbaDBAOk = true;
                // For the length of the run dateCreateDelivery is set a day ahead. The closing
                // lines replace it with a time five seconds after the run ends.
                this.dateCreateDelivery = DateTime.Now.AddDays(1);
                // A failure to create the folder is ignored. The per-row file writes later either
                // succeed because the folder exists or fail inside their own try blocks.
                if (!Directory.Exists(this.txtkantar.dba_pdf_konum))
                {
                    try
                    {
                        Directory.CreateDirectory(this.txtkantar.dba_pdf_konum);
                    }
                    catch
                    { }
                }
                // ClearAllPools drops every pooled connection in the process, not only those for
                // this connection string. Any connection opened afterwards starts a fresh physical
                // connection.
                SqlConnection.ClearAllPools();
                // The using block disposes whichever connection it holds, including one passed in
                // by the caller, so that connection is closed when the block ends. Dapper opens a
                // closed connection itself for each call.
                using (var db = connection ?? new SqlConnection(Baglan.connectionString()))
                {
                    var sqlParams = new DynamicParameters();
                    string addedWhere = "";
                    // Only the fixed text fragments are concatenated into the SQL. The GUID and
                    // PCADI2 values travel as parameters in sqlParams.
                    if (guidstr.Trim() != "")
                    {
                        addedWhere += " AND (cks.GUID=@GUID)  ";
                        sqlParams.Add("GUID", guidstr);
                        guidstr = "";
                    }
                    // When dba_VergiNoGonderme is "1", rows with an empty ACK4 are skipped. ACK4
                    // is the value later sent as yukletenVergiNo.
                    if (this.txtkantar.dba_VergiNoGonderme.Trim() == "1")
                    {
                        addedWhere += "  AND (cks.ACK4<>'') ";
                    }
                    // A non-blank pcadi2 setting restricts the run to rows whose PCADI2 column
                    // equals the trimmed setting.
                    if (this.txtkantar.pcadi2.Trim() != "")
                    {
                        addedWhere += "  AND (PCADI2=@PCADI2) ";
                        sqlParams.Add("PCADI2", this.txtkantar.pcadi2.Trim());
                    }
                    // TAR2>=GETDATE()-4 keeps rows from the last four days, counted back from the
                    // server's current time, because subtracting an integer from a datetime in SQL
                    // Server subtracts days. HES 0 and 9 are the only states the loop acts on, and
                    // rows with a blank ACK (sent as konteynerNo) are never selected. The left
                    // joins keep rows with no matching KNT_BASF or port row, and ISNULL supplies
                    // fixed defaults for ADISOYAD, SICILNO and LIMAN_ID instead of nulls.
                    string sql = @"   SELECT cks.*, ISNULL(basf.ADISOYAD,'kantar') ADISOYAD,  ISNULL(basf.SICILNO,'11111111111') SICILNO, ISNULL(liman.LIMAN_ID, 0) LIMAN_ID
                                      FROM dbo.KNT_CIKIS cks 
                                        LEFT OUTER JOIN dbo.KNT_BASF basf ON basf.KODU=cks.KULLANICIREF
	                                    LEFT OUTER JOIN KNT_UDHB_LIMANSORGU liman ON liman.ACK=cks.ACK2
                                        WHERE (TAR2>=GETDATE()-4) and cks.HES IN (0, 9) AND LTRIM(cks.ACK)<>'' " + addedWhere + " ORDER BY cks.ANAH ";
                    // Dapper maps result columns to KNT_CIKIS properties by name, ignoring case.
                    // This is how LIMAN_ID reaches lIman_Id and ADISOYAD reaches adisoyad.
                    List<KNT_CIKIS> xlist = db.Query<KNT_CIKIS>(sql, sqlParams).ToList();
                    // The service client is created only when at least one row is pending. An
                    // empty result ends the run without contacting the service.
                    if (xlist != null && xlist.Count > 0)
                    {
                        using (UdhbDbaService.UdhbDbaServiceClient wcf = new UdhbDbaService.UdhbDbaServiceClient())
                        {
                            Application.DoEvents();
                            // A blank URL setting keeps the endpoint address the client was
                            // configured with. A non-blank one overrides it for this client
                            // instance only.
                            if (dbaUrl.Trim() != "")
                            {
                                wcf.Endpoint.Address = new EndpointAddress(dbaUrl.Trim());
                            }
                            // The same credentials are supplied twice: on the channel through
                            // ClientCredentials, and inside the wsDbaUser object that every
                            // service call below takes as its first argument.
                            wcf.ClientCredentials.UserName.UserName = wskUserName;
                            wcf.ClientCredentials.UserName.Password = wskpassword;
                            UdhbDbaService.wsDbaUser dbauser = new UdhbDbaService.wsDbaUser();
                            dbauser.kullaniciAdi = wskUserName;
                            dbauser.sifre = wskpassword;
                            string kantarNo = "";
                            // yetkiBelgeTuru starts as "YON1" and keeps that value when no
                            // KNT_UDHB_KANTAR_LISTESI row is found.
                            string yetkiBelgeTuru = "YON1";
                            string yetkiBelgeNo = "";
                            // GetAll reads every row of the table mapped to
                            // KNT_UDHB_KANTAR_LISTESI. All three lookups below search this
                            // in-memory list.
                            List<KNT_UDHB_KANTAR_LISTESI> kantar_list = db.GetAll<KNT_UDHB_KANTAR_LISTESI>().ToList();
                            // A configured dba_kantar_no takes precedence. If no row matches it,
                            // kantarNo keeps the configured value while yetkiBelgeNo stays empty
                            // and yetkiBelgeTuru stays "YON1". The fallback below then does not
                            // run, because kantarNo is no longer blank.
                            if (this.txtkantar.dba_kantar_no.Trim() != "")
                            {
                                kantarNo = this.txtkantar.dba_kantar_no.Trim();
                                KNT_UDHB_KANTAR_LISTESI kantarliste = kantar_list.Where(x => x.kantar_no == kantarNo).FirstOrDefault();
                                if (kantarliste != null)
                                {
                                    // Writing the trimmed number back into txtkantar changes the
                                    // setting for the rest of the process, not only for this run.
                                    this.txtkantar.dba_kantar_no = kantarliste.kantar_no.Trim();
                                    kantarNo = kantarliste.kantar_no.Trim();
                                    yetkiBelgeNo = kantarliste.yetki_belge_no.Trim();
                                    yetkiBelgeTuru = kantarliste.yetki_belge_turu.ToUpper().Replace('Ö', 'O').Trim();
                                }
                            }
                            else
                            {
                                // With no configured number, the first row whose aktif equals 1 is
                                // used. Its number is written back into dba_kantar_no, so later
                                // runs take the configured-number branch above.
                                KNT_UDHB_KANTAR_LISTESI kantarliste = kantar_list.Where(x => x.aktif == 1).FirstOrDefault();
                                if (kantarliste != null)
                                {
                                    this.txtkantar.dba_kantar_no = kantarliste.kantar_no.Trim();
                                    kantarNo = kantarliste.kantar_no.Trim();
                                    yetkiBelgeNo = kantarliste.yetki_belge_no.Trim();
                                    yetkiBelgeTuru = kantarliste.yetki_belge_turu.ToUpper().Replace('Ö', 'O').Trim();
                                }
                            }
                            Application.DoEvents();
                            // This is the last fallback: the first row of the list, whatever its
                            // aktif value. If the table is empty, kantarNo stays blank and every
                            // row is sent with a blank kantarNo and a radBelgeNo made of the year
                            // and ANAH only.
                            if (kantarNo.Trim() == "")
                            {
                                KNT_UDHB_KANTAR_LISTESI kantarliste = kantar_list.FirstOrDefault();
                                if (kantarliste != null)
                                {
                                    this.txtkantar.dba_kantar_no = kantarliste.kantar_no.Trim();
                                    kantarNo = kantarliste.kantar_no.Trim();
                                    yetkiBelgeNo = kantarliste.yetki_belge_no.Trim();
                                    yetkiBelgeTuru = kantarliste.yetki_belge_turu.ToUpper().Replace('Ö', 'O').Trim();
                                }
                            }
                            // The value read from the table was upper-cased, had Ö replaced with O
                            // and was trimmed, so a stored "yöntem1" arrives here as "YONTEM1" and
                            // becomes "YON1". "Y-1" and blank also become "YON1", and any other
                            // value is sent unchanged.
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
                            // Each row is handled inside its own try block further down. An error
                            // on one row is logged there and the loop continues with the next row.
                            foreach (var c in xlist)
                            {
                                // The port id comes from the LIMAN_ID join first. A value of 0
                                // means no KNT_UDHB_LIMANSORGU row matched ACK2, or the joined
                                // value itself was 0.
                                decimal GidecegiLimanId = c.lIman_Id;
                                string PLAKA = c.plk.ToUpper().Trim();
                                string PLAKA_DORSE = c.plkdorse.ToUpper().Trim();
                                string TartimSaati = c.saat2.Trim();
                                DateTime TartimTarihi = c.trh2;
                                Application.DoEvents();
                                // radBelgeNo is plain string concatenation with no separators. For
                                // example, kantarNo "45", a four-digit year and ANAH 7 give "45"
                                // followed by the year digits and then "7". The same number is
                                // rebuilt for the same row on every run, and the HES 9 path
                                // requests the document under it again.
                                string radBelgeNo = kantarNo + TartimTarihi.Year.ToString() + c.anah.ToString();
                                decimal arac1BosAgirlik, arac2BosAgirlik, olcumSonucu;
                                string konteynerNo;
                                decimal konteynerDara, konteynerPayLoad;
                                string yukletenUnvan, yukletenVergiNo;
                                if (GidecegiLimanId == 0)
                                {
                                    // As a fallback, the id is parsed from ACK2: ")" is removed,
                                    // the rest is split on "(", and the second piece is converted.
                                    // "NAME (123)" gives the pieces "NAME " and "123", so "123" is
                                    // passed to StrToDecimal with 0 as its second argument. Text
                                    // without "(" yields a single piece and leaves the id at 0;
                                    // with several "(" only the text between the first and second
                                    // one is used.
                                    string[] sLimanlar = c.ack2.Replace(")", "").Trim().Split('(');
                                    if (sLimanlar != null && sLimanlar.Length > 1)
                                    {
                                        GidecegiLimanId = this.StrToDecimal(sLimanlar[1].Replace("(", "").Trim(), 0);
                                    }
                                }
                                arac1BosAgirlik = c.tart1;
                                arac2BosAgirlik = c.tart2;
                                olcumSonucu = c.net;
                                konteynerNo = c.ack.ToUpper().Trim();
                                // kasa and rut hold numbers as text and are converted into
                                // konteynerDara and konteynerPayLoad.
                                konteynerDara = this.StrToDecimal(c.kasa.Trim());
                                konteynerPayLoad = this.StrToDecimal(c.rut.Trim());
                                yukletenUnvan = c.mus.Trim();
                                yukletenVergiNo = c.ack4.Trim();
                                decimal tart1 = arac1BosAgirlik;
                                decimal tart2 = arac2BosAgirlik;
                                // After this swap tart1 holds the larger of the two values and
                                // tart2 the smaller; equal values stay as read. For example, tart1
                                // 14200 and tart2 38600 become tart1 38600 and tart2 14200.
                                if (arac2BosAgirlik > arac1BosAgirlik)
                                {
                                    tart1 = arac2BosAgirlik;
                                    tart2 = arac1BosAgirlik;
                                }
                                Application.DoEvents();
                                try
                                {
                                    // A row that already has a service id in fIsref takes the
                                    // update path even when its HES is still 0, so dbaEkle is not
                                    // called for it again. The HES change exists only in memory
                                    // until a successful call writes the row back.
                                    if (c.fIsref > 0)
                                    {
                                        c.hes = 9;
                                    }
                                    // The file name depends only on PLAKA and konteynerNo, so a
                                    // later row with the same pair overwrites the earlier PDF. A
                                    // blank dba_pdf_konum gives a name that starts with a
                                    // backslash.
                                    string strFilename = this.txtkantar.dba_pdf_konum + "\\" + PLAKA + "-" + konteynerNo + ".pdf";
                                    if (c.hes == 0)
                                    {
                                        UdhbDbaService.dbaOlcumBilgileriInput yeniveri = new UdhbDbaService.dbaOlcumBilgileriInput();
                                        // dArac is the smaller of tart1 and tart2, which after the
                                        // swap above is always tart2. This is the value sent as
                                        // arac1BosAgirlik once the container value is subtracted.
                                        decimal dArac = tart1;
                                        if (tart1 > tart2) { dArac = tart2; }

                                        // When the trailer plate equals PLAKA, it is sent blank so
                                        // the same plate is not reported twice. arac2BosAgirlik is
                                        // always sent as 0.
                                        if (PLAKA.Trim() == PLAKA_DORSE.Trim()) { PLAKA_DORSE = ""; }

                                        // konteynerDara is subtracted here and added to the net
                                        // for olcumSonucu below. For example, dArac 14200,
                                        // konteynerDara 2200 and net 24400 send arac1BosAgirlik
                                        // 12000 and olcumSonucu 26600.
                                        yeniveri.arac1BosAgirlik = dArac - konteynerDara;
                                        yeniveri.arac1Plaka = PLAKA;
                                        yeniveri.arac2BosAgirlik = 0;
                                        yeniveri.arac2Plaka = PLAKA_DORSE;
                                        yeniveri.dbaBelgeNo = radBelgeNo; //* deftere kaydedilecek onaylayco no */
                                        yeniveri.gidecegiLimanId = GidecegiLimanId;
                                        yeniveri.kantarNo = kantarNo;
                                        yeniveri.konteynerDara = konteynerDara; //* konteyner dara */
                                        yeniveri.konteynerNo = konteynerNo;
                                        yeniveri.konteynerPayLoad = konteynerPayLoad; //* konteyner yakun */
                                        yeniveri.olcumSonucu = olcumSonucu + konteynerDara; //* brüt ölçüm */
                                        yeniveri.operatorAdSoyad = c.adisoyad.Trim();
                                        yeniveri.operatorNo = yetkiBelgeNo;
                                        yeniveri.operatorTcNo = c.sIcIlno.Trim();
                                        yeniveri.tartimSaati = TartimSaati;
                                        // Only the date part is sent here. The time of day goes
                                        // separately, as the trimmed saat2 text in tartimSaati.
                                        yeniveri.tartimTarihi = TartimTarihi.Date;
                                        yeniveri.turu = yetkiBelgeTuru;
                                        yeniveri.yukletenUnvan = yukletenUnvan;
                                        yeniveri.yukletenVergiNo = yukletenVergiNo;
                                        Application.DoEvents();
                                        // dbaEkle blocks the calling thread until the service
                                        // answers. Success is judged only by a positive
                                        // udhbOlcumSonucId, not by sonucKodu.
                                        UdhbDbaService.dbaOlcumBilgileriSonuc sonucDb = wcf.dbaEkle(dbauser, yeniveri);
                                        if (sonucDb.udhbOlcumSonucId > 0)
                                        {
                                            // On success the service's code and id are stored on
                                            // the row, radBelgeNo is kept in both ack9 and ack19,
                                            // and HES 1 removes the row from the 0/9 selection on
                                            // later runs. Dapper.Contrib's Update writes every
                                            // mapped property of the row, matched by its key.
                                            c.onayack = sonucDb.sonucKodu.ToString();
                                            c.fIsref = this.StrToInt(sonucDb.udhbOlcumSonucId.ToString());
                                            c.ack9 = radBelgeNo.Trim();
                                            c.ack19 = radBelgeNo.Trim();
                                            c.hes = 1;
                                            db.Update<KNT_CIKIS>(c);
                                            MemoYaz("1. HES=0 > PLAKA NO :" + c.plk.Trim() + "  UDHB_ID:" + sonucDb.udhbOlcumSonucId.ToString() + " FILE=" + strFilename + " Tart1=[" + (dArac - konteynerDara).ToString() + "]  işlendi..", "", true, false, db);

                                            #region "LİMAN SORGUDAKI EDK BARKODLU BELGE RAPOR INDIR"
                                            // BELGEYİ EDK TARAFINDAN YAZDIR BU SATIRLARDAN 
                                            try
                                            {
                                                // The document is requested by radBelgeNo, the
                                                // number sent in dbaBelgeNo, not by the service id.
                                                // A null result or a non-zero sonucKodu skips this
                                                // first file write, and a failing write is ignored.
                                                UdhbDbaService.dbaBarkodluBelgeSonuc wBarkodrapor = wcf.edkBarkodluDbaBelgeRaporIndir(dbauser, radBelgeNo);
                                                if (wBarkodrapor != null && wBarkodrapor.sonucKodu == 0)
                                                {
                                                    try
                                                    {
                                                        if (File.Exists(strFilename))
                                                        {
                                                            File.Delete(strFilename);
                                                        }
                                                        File.WriteAllBytes(strFilename, wBarkodrapor.barkodluBelge);
                                                    }
                                                    catch
                                                    { }
                                                }
                                                Application.DoEvents();
                                                try
                                                {
                                                    // The KNT_DBA_PDF record is written whatever the
                                                    // download returned. It carries both the measurement
                                                    // call's code and message and the document call's
                                                    // code and message. If the download result is null,
                                                    // reading barkodluBelge throws and the catch below
                                                    // logs it.
                                                    KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                    dbaPdf.REF = 0;
                                                    dbaPdf.anah = this.StrToInt(c.anah.ToString());
                                                    dbaPdf.plk = c.plk;
                                                    dbaPdf.pdf = wBarkodrapor.barkodluBelge;
                                                    dbaPdf.uhdb_Id = sonucDb.udhbOlcumSonucId.ToString();
                                                    dbaPdf.hata_kod = sonucDb.sonucKodu.ToString();
                                                    dbaPdf.hata_acIklama = sonucDb.sonucMesaji.Trim();
                                                    dbaPdf.rapor_hata_kod = wBarkodrapor.sonucKodu.ToString().Trim();
                                                    dbaPdf.rapor_hata_acIklama = wBarkodrapor.sonucMesaji.Trim();
                                                    dbaPdf.belge_no = radBelgeNo;
                                                    // This is an upsert keyed on belge_no, uhdb_Id and
                                                    // anah together. A matching row keeps its REF and is
                                                    // overwritten; otherwise a new row is inserted. A
                                                    // repeat for the same row and number therefore
                                                    // replaces the stored PDF rather than adding a
                                                    // second copy.
                                                    KNT_DBA_PDF eskiPdf = db.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new
                                                    {
                                                        BELGE_NO = dbaPdf.belge_no,
                                                        UHDB_ID = dbaPdf.uhdb_Id,
                                                        ANAH = dbaPdf.anah
                                                    }).FirstOrDefault();
                                                    if (eskiPdf != null)
                                                    {
                                                        dbaPdf.REF = eskiPdf.REF;
                                                        db.Update<KNT_DBA_PDF>(dbaPdf);
                                                    }
                                                    else
                                                    {
                                                        db.Insert<KNT_DBA_PDF>(dbaPdf);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    MemoYaz(" Exception Line:2477 :" + e.Message, "plk:[" + c.plk + "]  anah:[" + c.anah.ToString() + "] ", true, true, db);
                                                }
                                                // After a successful download the file is written a
                                                // second time, this time outside the swallowing try,
                                                // so an I/O error here reaches the catch below. A
                                                // null download result also throws at this test and
                                                // is logged by that catch.
                                                if (wBarkodrapor.sonucKodu == 0)
                                                {
                                                    Application.DoEvents();
                                                    if (File.Exists(strFilename))
                                                    {
                                                        File.Delete(strFilename);
                                                    }
                                                    File.WriteAllBytes(strFilename, wBarkodrapor.barkodluBelge);
                                                    // A non-blank runcmd starts RunCmd on a new thread
                                                    // for each saved document. The thread is not
                                                    // awaited, so the loop continues while it runs.
                                                    if (this.txtkantar.runcmd.Trim() != "")
                                                    {
                                                        Thread pdfgonder = new Thread(this.RunCmd);
                                                        pdfgonder.Start();
                                                    }
                                                    Application.DoEvents();
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                MemoYaz("Exception Line:2495 BARKOD HATA :" + e.Message, "", true, true, db);
                                            }
                                            Application.DoEvents();
                                            #endregion
                                        }
                                        else
                                        {
                                            // Apostrophes are removed from the service message
                                            // before it is logged.
                                            string sonucMsj = sonucDb.sonucMesaji.Trim().Replace("'", "").Trim();
                                            // Code 11 is handled by recovering a document number
                                            // from the message text. Any other failing code is
                                            // only logged below, and the row keeps HES 0, so it is
                                            // sent again on later runs while it stays inside the
                                            // four-day window.
                                            if (sonucDb.sonucKodu == 11) // 'Aynı plakanın terazi içerisinde gerçekleştirdiği ölçüme ilişkin 15 dakikadan önce başka bir ölçüm yapılamaz.   Lütfen bekleyiniz..
                                            {
                                                // GetUDHBOlcumBelgeNo returns a number taken from
                                                // the message. Zero or less means no number was
                                                // recovered; nothing is logged in that case and the
                                                // row stays at HES 0.
                                                long belgeNoLong = GetUDHBOlcumBelgeNo(sonucMsj);
                                                if (belgeNoLong > 0)
                                                {
                                                    // The recovered number replaces radBelgeNo for the
                                                    // rest of this row, so both the stored ack9/ack19
                                                    // and the document request use it.
                                                    radBelgeNo = belgeNoLong.ToString().Trim();
                                                    c.onayack = sonucDb.sonucKodu.ToString();
                                                    // This call returned no new service id, so fIsref is
                                                    // set to 0, and HES 1 closes the row without one.
                                                    c.fIsref = 0;
                                                    c.ack9 = radBelgeNo.Trim();
                                                    c.ack19 = radBelgeNo.Trim();
                                                    c.hes = 1;
                                                    db.Update<KNT_CIKIS>(c);
                                                    #region "LİMAN SORGUDAKI EDK BARKODLU BELGE RAPOR INDIR"
                                                    // BELGEYİ EDK TARAFINDAN YAZDIR BU SATIRLARDAN 
                                                    try
                                                    {
                                                        // These are the same download and record steps as on
                                                        // the success path, except that the file is written
                                                        // only once and RunCmd is not started. The record's
                                                        // uhdb_Id comes from the failed call's
                                                        // udhbOlcumSonucId.
                                                        UdhbDbaService.dbaBarkodluBelgeSonuc wBarkodrapor = wcf.edkBarkodluDbaBelgeRaporIndir(dbauser, radBelgeNo);
                                                        if (wBarkodrapor != null && wBarkodrapor.sonucKodu == 0)
                                                        {
                                                            try
                                                            {
                                                                if (File.Exists(strFilename))
                                                                {
                                                                    File.Delete(strFilename);
                                                                }
                                                                File.WriteAllBytes(strFilename, wBarkodrapor.barkodluBelge);
                                                            }
                                                            catch
                                                            { }
                                                        }
                                                        try
                                                        {
                                                            KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                            dbaPdf.REF = 0;
                                                            dbaPdf.anah = this.StrToInt(c.anah.ToString());
                                                            dbaPdf.plk = c.plk;
                                                            dbaPdf.pdf = wBarkodrapor.barkodluBelge;
                                                            dbaPdf.uhdb_Id = sonucDb.udhbOlcumSonucId.ToString();
                                                            dbaPdf.hata_kod = sonucDb.sonucKodu.ToString();
                                                            dbaPdf.hata_acIklama = sonucDb.sonucMesaji.Trim();
                                                            dbaPdf.rapor_hata_kod = wBarkodrapor.sonucKodu.ToString().Trim();
                                                            dbaPdf.rapor_hata_acIklama = wBarkodrapor.sonucMesaji.Trim();
                                                            dbaPdf.belge_no = radBelgeNo;
                                                            KNT_DBA_PDF eskiPdf = db.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new
                                                            {
                                                                BELGE_NO = dbaPdf.belge_no,
                                                                UHDB_ID = dbaPdf.uhdb_Id,
                                                                ANAH = dbaPdf.anah
                                                            }).FirstOrDefault();
                                                            Application.DoEvents();
                                                            if (eskiPdf != null)
                                                            {
                                                                dbaPdf.REF = eskiPdf.REF;
                                                                db.Update<KNT_DBA_PDF>(dbaPdf);
                                                            }
                                                            else
                                                            {
                                                                db.Insert<KNT_DBA_PDF>(dbaPdf);
                                                            }
                                                            Application.DoEvents();
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            MemoYaz("EXP11. HES=0 > PLAKA NO :" + c.plk + " anah:" + c.anah.ToString(), e.Message, true, false, db);
                                                        }
                                                        Application.DoEvents();
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        MemoYaz("Exception Line:2595  HES=0 > PLAKA NO :" + c.plk + "  anah:" + c.anah.ToString(), e.Message, true, false, db);
                                                    }
                                                    #endregion
                                                }
                                            }
                                            else
                                            {
                                                // Only the log entry is written here. The row is
                                                // left untouched in the database and is selected
                                                // again on the next run.
                                                MemoYaz("2. HES=0 > PLAKA NO :[" + c.plk + "]  ANAH=[" + c.anah.ToString() + "]  SONUC:[" + sonucMsj + "]  KODU:" + sonucDb.sonucKodu.ToString() + " FILE=" + strFilename + " Tart1=[" + (dArac - konteynerDara).ToString() + "] ", "", true, false, db);
                                            }
                                        }
                                    }

                                    Application.DoEvents();
                                    // This also runs for rows forced to 9 above. A successful
                                    // update writes HES 1 back, so the row leaves the selection;
                                    // a failed one stays and is sent again on the next run.
                                    if (c.hes == 9)
                                    {
                                        // The update input carries the earlier service id in
                                        // dbaOlcumId and passes it again as the third argument to
                                        // dbaGuncelle. Unlike the add input, it sets no
                                        // tartimTarihi, tartimSaati or dbaBelgeNo. The weights are
                                        // derived exactly as in the add path.
                                        UdhbDbaService.dbaOlcumBilgileriGuncellemeInput yeniveri = new UdhbDbaService.dbaOlcumBilgileriGuncellemeInput();
                                        decimal dArac = tart1;
                                        if (tart1 > tart2) { dArac = tart2; }

                                        if (PLAKA.Trim() == PLAKA_DORSE.Trim()) { PLAKA_DORSE = ""; }

                                        yeniveri.arac1BosAgirlik = dArac - konteynerDara;
                                        yeniveri.arac1Plaka = PLAKA;
                                        yeniveri.arac2BosAgirlik = 0;
                                        yeniveri.arac2Plaka = PLAKA_DORSE;
                                        yeniveri.dbaOlcumId = c.fIsref;
                                        yeniveri.gidecegiLimanId = GidecegiLimanId;
                                        yeniveri.kantarNo = kantarNo;
                                        yeniveri.konteynerDara = konteynerDara; //* konteyner dara */
                                        yeniveri.konteynerNo = konteynerNo;
                                        yeniveri.konteynerPayLoad = konteynerPayLoad; //* konteyner yakun */
                                        yeniveri.olcumSonucu = olcumSonucu + konteynerDara; //* brüt ölçüm */
                                        yeniveri.operatorAdSoyad = c.adisoyad.Trim();
                                        yeniveri.operatorNo = yetkiBelgeNo;
                                        yeniveri.operatorTcNo = c.sIcIlno.Trim();
                                        yeniveri.turu = yetkiBelgeTuru;
                                        yeniveri.yukletenUnvan = yukletenUnvan;
                                        yeniveri.yukletenVergiNo = yukletenVergiNo;
                                        // As with dbaEkle, only a positive udhbOlcumSonucId counts
                                        // as success. The row keeps its fIsref, and only HES
                                        // changes to 1.
                                        UdhbDbaService.dbaOlcumBilgileriSonuc sonucDb = wcf.dbaGuncelle(dbauser, yeniveri, c.fIsref);
                                        if (sonucDb.udhbOlcumSonucId > 0)
                                        {
                                            c.hes = 1;
                                            db.Update<KNT_CIKIS>(c);
                                            MemoYaz("Line:2620. HES=9 > PLAKA NO :" + c.plk + "  UDHB_ID:" + sonucDb.udhbOlcumSonucId.ToString() + " FILE=" + strFilename + " Tart1=[" + (dArac - konteynerDara).ToString() + "]  guncellendi..", "", true, false, db);
                                            #region "LİMAN SORGUDAKI EDK BARKODLU BELGE RAPOR INDIR"
                                            // BELGEYİ EDK TARAFINDAN YAZDIR BU SATIRLARDAN 
                                            try
                                            {
                                                // The document is requested with radBelgeNo rebuilt
                                                // from kantarNo, the year and ANAH, not with the
                                                // ack9 value stored on the row.
                                                UdhbDbaService.dbaBarkodluBelgeSonuc wBarkodrapor = wcf.edkBarkodluDbaBelgeRaporIndir(dbauser, radBelgeNo);
                                                if (wBarkodrapor != null && wBarkodrapor.sonucKodu == 0)
                                                {
                                                    try
                                                    {
                                                        if (File.Exists(strFilename))
                                                        {
                                                            File.Delete(strFilename);
                                                        }
                                                        File.WriteAllBytes(strFilename, wBarkodrapor.barkodluBelge);
                                                    }
                                                    catch
                                                    { }
                                                }
                                                Application.DoEvents();
                                                try
                                                {
                                                    KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                    dbaPdf.REF = 0;
                                                    dbaPdf.anah = this.StrToInt(c.anah.ToString());
                                                    dbaPdf.plk = c.plk;
                                                    dbaPdf.pdf = wBarkodrapor.barkodluBelge;
                                                    dbaPdf.uhdb_Id = sonucDb.udhbOlcumSonucId.ToString();
                                                    dbaPdf.hata_kod = sonucDb.sonucKodu.ToString();
                                                    dbaPdf.hata_acIklama = sonucDb.sonucMesaji.Trim();
                                                    dbaPdf.rapor_hata_kod = wBarkodrapor.sonucKodu.ToString().Trim();
                                                    dbaPdf.rapor_hata_acIklama = wBarkodrapor.sonucMesaji.Trim();
                                                    dbaPdf.belge_no = radBelgeNo;
                                                    KNT_DBA_PDF eskiPdf = db.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new
                                                    {
                                                        BELGE_NO = dbaPdf.belge_no,
                                                        UHDB_ID = dbaPdf.uhdb_Id,
                                                        ANAH = dbaPdf.anah
                                                    }).FirstOrDefault();
                                                    if (eskiPdf != null)
                                                    {
                                                        dbaPdf.REF = eskiPdf.REF;
                                                        db.Update<KNT_DBA_PDF>(dbaPdf);
                                                    }
                                                    else
                                                    {
                                                        db.Insert<KNT_DBA_PDF>(dbaPdf);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    MemoYaz("EXP11. HES=0 > PLAKA NO :" + c.plk + " anah:" + c.anah.ToString(), e.Message, true, false, db);
                                                }
                                                // Unlike the add path, a failed download is logged
                                                // here. When wBarkodrapor is null, the else branch
                                                // reads its properties, and the resulting exception
                                                // goes to the catch below.
                                                if (wBarkodrapor != null && wBarkodrapor.sonucKodu == 0)
                                                {
                                                    if (File.Exists(strFilename))
                                                    {
                                                        File.Delete(strFilename);
                                                    }
                                                    File.WriteAllBytes(strFilename, wBarkodrapor.barkodluBelge);
                                                    if (this.txtkantar.runcmd.Trim() != "")
                                                    {
                                                        Thread pdfgonder = new Thread(this.RunCmd);
                                                        pdfgonder.Start();
                                                    }
                                                }
                                                else
                                                {
                                                    MemoYaz("Line:2674 BARKOD HATA001 :" + wBarkodrapor.sonucKodu.ToString() + "  " + wBarkodrapor.sonucMesaji, "", true, false, db);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                MemoYaz("Line:2675 BARKOD HATA003 :" + e.Message, "", true, false, db);
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            // A failed update is always logged first. For code 11
                                            // the document is then fetched and recorded as well,
                                            // but HES stays 9, so the update is tried again on the
                                            // next run.
                                            string sonucMsj = sonucDb.sonucMesaji.Trim().Replace("'", "").Trim();
                                            MemoYaz("4. HES=9 > PLAKA NO :[" + c.plk + "]  ANAH=[" + c.anah.ToString() + "]  SONUC:[" + sonucMsj + "]  KODU:" + sonucDb.sonucKodu.ToString() + " FILE=" + strFilename + "  Guncelleme", "", true, false, db);
                                            if (sonucDb.sonucKodu == 11) // 'Aynı plakanın terazi içerisinde gerçekleştirdiği ölçüme ilişkin 15 dakikadan önce başka bir ölçüm yapılamaz.   Lütfen bekleyiniz..
                                            {
                                                #region "LİMAN SORGUDAKI EDK BARKODLU BELGE RAPOR INDIR"
                                                // BELGEYİ EDK TARAFINDAN YAZDIR BU SATIRLARDAN 
                                                try
                                                {
                                                    // These are the same download, record and file steps
                                                    // as after a successful update, with uhdb_Id taken
                                                    // from the failed call's result.
                                                    UdhbDbaService.dbaBarkodluBelgeSonuc wBarkodrapor = wcf.edkBarkodluDbaBelgeRaporIndir(dbauser, radBelgeNo);
                                                    if (wBarkodrapor != null && wBarkodrapor.sonucKodu == 0)
                                                    {
                                                        try
                                                        {
                                                            if (File.Exists(strFilename))
                                                            {
                                                                File.Delete(strFilename);
                                                            }
                                                            File.WriteAllBytes(strFilename, wBarkodrapor.barkodluBelge);
                                                        }
                                                        catch
                                                        { }
                                                    }
                                                    Application.DoEvents();
                                                    try
                                                    {
                                                        KNT_DBA_PDF dbaPdf = new KNT_DBA_PDF();
                                                        dbaPdf.REF = 0;
                                                        dbaPdf.anah = this.StrToInt(c.anah.ToString());
                                                        dbaPdf.plk = c.plk;
                                                        dbaPdf.pdf = wBarkodrapor.barkodluBelge;
                                                        dbaPdf.uhdb_Id = sonucDb.udhbOlcumSonucId.ToString();
                                                        dbaPdf.hata_kod = sonucDb.sonucKodu.ToString();
                                                        dbaPdf.hata_acIklama = sonucDb.sonucMesaji.Trim();
                                                        dbaPdf.rapor_hata_kod = wBarkodrapor.sonucKodu.ToString().Trim();
                                                        dbaPdf.rapor_hata_acIklama = wBarkodrapor.sonucMesaji.Trim();
                                                        dbaPdf.belge_no = radBelgeNo;
                                                        KNT_DBA_PDF eskiPdf = db.Query<KNT_DBA_PDF>("SELECT * FROM KNT_DBA_PDF WHERE BELGE_NO=@BELGE_NO AND UHDB_ID=@UHDB_ID AND ANAH=@ANAH", new
                                                        {
                                                            BELGE_NO = dbaPdf.belge_no,
                                                            UHDB_ID = dbaPdf.uhdb_Id,
                                                            ANAH = dbaPdf.anah
                                                        }).FirstOrDefault();
                                                        if (eskiPdf != null)
                                                        {
                                                            dbaPdf.REF = eskiPdf.REF;
                                                            db.Update<KNT_DBA_PDF>(dbaPdf);
                                                        }
                                                        else
                                                        {
                                                            db.Insert<KNT_DBA_PDF>(dbaPdf);
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        MemoYaz("EXP11. HES=0 > PLAKA NO :" + c.plk + " anah:" + c.anah.ToString(), e.Message, true, false, db);
                                                    }
                                                    if (wBarkodrapor.sonucKodu == 0)
                                                    {
                                                        if (File.Exists(strFilename))
                                                        {
                                                            File.Delete(strFilename);
                                                        }
                                                        File.WriteAllBytes(strFilename, wBarkodrapor.barkodluBelge);
                                                        if (this.txtkantar.runcmd.Trim() != "")
                                                        {
                                                            Thread pdfgonder = new Thread(this.RunCmd);
                                                            pdfgonder.Start();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Because of ?., a null barkodluBelge adds nothing
                                                        // to the message. ToString on a byte array yields
                                                        // its type name, not its contents.
                                                        MemoYaz("Line:2747 else :" + wBarkodrapor.sonucKodu.ToString() + "  " + wBarkodrapor.sonucMesaji + "  " + wBarkodrapor.barkodluBelge?.ToString(), c.plk + " anah:" + c.anah.ToString(), true, false, db);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    MemoYaz("Line:2752 Exception  PLK:" + c.plk + " anah:" + c.anah.ToString(), e.Message, true, false, db);
                                                }
                                                #endregion
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any exception for this row, whether from the service, the
                                    // database or a file write, is logged and the loop continues.
                                    // A row not yet written back keeps its database HES and is
                                    // picked up again on the next run.
                                    MemoYaz("Bakanliğa Servis Hata : " + e.Message, "", true, false, db);
                                }
                                Application.DoEvents();
                                // The sleep spaces rows 50 ms apart on the calling thread, so 100
                                // pending rows add about five seconds to a run.
                                Thread.Sleep(50);
                            }
                        }
                    }
                }
            }
            catch (Exception Err)
            {
                // Errors outside the per-row try, such as in the query, the
                // KNT_UDHB_KANTAR_LISTESI read or client creation, end the run early. The closing
                // lines below still run after this catch.
                MemoYaz("dbaDBAExec catch 1:" + Err.Message, "", true, true);
            }
            // The closing lines run after a normal finish or an exception caught above, but not
            // after either early return inside the try.
            this.dateCreateDelivery = DateTime.Now.AddSeconds(5);
            Application.DoEvents();
            MemoYaz("dbaDBAExec bitiş  Run:[" + this.dateCreateDelivery.ToString("HH:mm") + "]   ", "", true, false);
            // Clearing the flag last lets the next call start a new run.
            dbaDBAOk = false;
            Application.DoEvents();
        }
        #endregion
    }
}
