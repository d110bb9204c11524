/*
 * Copies reference and period data from the UdhbDbaService WCF client into SQL Server, registers
 * an IP address with that service, starts an external command and reads a number out of a result
 * message. dbaGetInfo and dbaDBAIPTanilama each return at once unless one of runfirmaKodu1 to
 * runfirmaKodu3 in txtkantar trims to "dba"; past that check, both build the client from
 * txtkantar's credentials and URL in the same way and open one SqlConnection that Dapper uses for
 * every statement. dbaGetInfo walks six service calls in turn, writing each returned row through a
 * stored procedure or inline SQL and logging counts through MemoYaz; its last section stores rows
 * under the grup dba_servisYetkiList. dbaDBAIPTanilama reads the first such row for the yetki id
 * it sends, so it sends nothing until such a row exists, and it uses the dialog's id only when the
 * stored one is empty. dbDBARun forwards to dbaDBAExecV2, while RunCmd and GetUDHBOlcumBelgeNo
 * stand alone.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using KantarWinService.UdhbDbaService;
using Dapper;
using Dapper.Contrib.Extensions;
using KantarWinService.models.kantar;
using System.Data.SqlClient;
using System.Linq;

namespace KantarWinService
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Runs six sections in a fixed order over one client and one connection:
        /// yontemTurKoduGetir, yetkiBelgesiKantarSorgula (two lists), limanSorgula, tahakkukSorgula
        /// and bildirimOzet for five past months each, then dbaServisYetkiSorgula. Each section has
        /// its own try/catch, so a failing call is logged and the next section still runs; inside
        /// most lists each row also has its own try/catch.
        /// </summary>
        private void dbaGetInfo()
        {
            // run becomes true if any of the three codes trims to exactly "dba". For example,
            // runfirmaKodu2 set to " dba " passes, while "DBA" does not, because the comparison is
            // case-sensitive.
            bool run = false;
            if (txtkantar.runfirmaKodu1.Trim() == "dba") run = true;
            if (txtkantar.runfirmaKodu2.Trim() == "dba") run = true;
            if (txtkantar.runfirmaKodu3.Trim() == "dba") run = true;
            // Returning here happens before any log line, so a skipped run leaves no trace in the
            // memo.
            if (!run) return;

            MemoYaz("dbaGetInfo başladı..");
            try
            {
                #region service
                // The user name always comes from the _prod setting. Only the password and the URL
                // follow dbasystem.
                string username = txtkantar.dbaclientsusername_prod;
                // Only the exact value "test" selects the test settings. Any other value,
                // including an empty one or "Test", selects prod.
                string password = (txtkantar.dbasystem == "test") ? txtkantar.dbaclientspassword_test : txtkantar.dbaclientspassword_prod;
                string dbaURL = (txtkantar.dbasystem == "test") ? txtkantar.dbaclientsurl_test : txtkantar.dbaclientsurl_prod;
                int adet = 0;
                int hata = 0;
                // Clearing every pool first means the connection below is built from a new
                // physical connection instead of reusing a pooled one.
                SqlConnection.ClearAllPools();
                using (UdhbDbaServiceClient ws = new UdhbDbaServiceClient())
                {
                    // The connection is never opened by hand. Dapper opens a closed connection for
                    // each call and closes it again, and the using block disposes it when the
                    // method leaves, even on an exception.
                    using (SqlConnection con = new SqlConnection(Baglan.connectionString()))
                    {
                        // durum and tarih are written into the SQL text of every statement below,
                        // not sent as parameters. tarih is taken once in yyyy-MM-dd form, so every
                        // row of one run carries the same date even if the run passes midnight.
                        string durum = "0";
                        string tarih = DateTime.Today.ToString("yyyy-MM-dd");
                        // With a blank URL, the endpoint address from the client's configuration
                        // is kept.
                        if (dbaURL.Trim() != "")
                        {
                            ws.Endpoint.Address = new EndpointAddress(dbaURL.Trim());
                        }
                        // The credentials are set twice: on the channel's user-name credentials
                        // here, and in wsDbaUser, which is passed as the first argument of every
                        // service call.
                        ws.ClientCredentials.UserName.UserName = username;
                        ws.ClientCredentials.UserName.Password = password;
                        wsDbaUser wsUser = new wsDbaUser();
                        wsUser.kullaniciAdi = username;
                        wsUser.sifre = password;
                        // DoEvents pumps pending window messages so the form keeps responding
                        // during this long synchronous method. It is repeated after each row and
                        // each section.
                        Application.DoEvents();


                        // komut holds the SQL text of the current statement. It is declared at
                        // this level so the port section's catch can log the statement that
                        // failed.
                        string komut = "";

                        #region yontemTurKoduGetir
                        try
                        {
                            dbaParametreKodSonuc snc = ws.yontemTurKoduGetir(wsUser);
                            // A null answer or an empty dbaParam array goes to the else branch,
                            // which logs the service's result code and message.
                            if (snc != null && snc.dbaParam.Length > 0)
                            {
                                // adet and hata are shared by all sections. They are reset at the
                                // start of each list so that each summary line counts only that
                                // list.
                                adet = 0;
                                hata = 0;
                                foreach (dbaParam item in snc.dbaParam)
                                {
                                    try
                                    {
                                        // Null kod and aciklama become "" before they reach
                                        // StringMaxCut and the parameters.
                                        if (item.kod == null)
                                        {
                                            item.kod = "";
                                        }
                                        if (item.aciklama == null)
                                        {
                                            item.aciklama = "";
                                        }

                                        // Only KODU and ACIKLAMA go as Dapper parameters; the rest
                                        // is spliced into the text. komut is overwritten for every
                                        // row.
                                        komut = "EXEC dbo.UDHB_YontemTurKaydet  " +
                                                    " @KODU=@KODU " +
                                                    " , @ACIKLAMA=@ACIKLAMA " +
                                                    " , @DURUM=" + durum + "  " +
                                                    " , @TARIH='" + tarih + "' ";
                                        // Query<int>().FirstOrDefault() runs the EXEC and reads
                                        // the first column of the first row returned, or 0 when
                                        // there is none. The result is discarded. StringMaxCut
                                        // gets a limit of 50 for KODU and 100 for ACIKLAMA.
                                        con.Query<int>(komut, new
                                        {
                                            KODU = StringMaxCut(item.kod, 50),
                                            ACIKLAMA = StringMaxCut(item.aciklama, 100)
                                        }).FirstOrDefault();
                                        // adet counts rows whose statement did not throw. The
                                        // value the procedure returns is not checked.
                                        adet++;
                                        Application.DoEvents();
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failing row is counted and logged, and the loop goes
                                        // on with the next row.
                                        hata++;
                                        MemoYaz("yontemTurKoduGetir catch ", ex.Message, true, true, con);
                                    }
                                }
                                // One summary line per list gives the number of rows that went
                                // through and the number that threw.
                                MemoYaz("yontemTurKoduGetir Basarili:[" + adet + "]  Hatali:[" + hata + "] ", "", true, true, con);
                            }
                            else
                            {
                                MemoYaz("yontemTurKoduGetir  Hata:[" + snc.sonucKodu + "] Acik:[" + snc.sonucMesaji + "] ", "", true, true, con);
                            }
                        }
                        catch (Exception ex)
                        {
                            MemoYaz("yontemTurKoduGetir catch:" + ex.Message, "", true, true, con);
                        }
                        Application.DoEvents();
                        #endregion



                        #region yetkiBelgesiKantarSorgula
                        try
                        {
                            // This one answer carries two lists, kantarListesi and
                            // yetkiBelgesiListesi. They are stored one after the other, and either
                            // can be empty without stopping the other.
                            dbaYbKantarBilgileriSonuc sncs = ws.yetkiBelgesiKantarSorgula(wsUser);
                            #region kantarListesi
                            // A null answer or an empty kantarListesi only logs a fixed line,
                            // without the service's result code.
                            if (sncs != null && sncs.kantarListesi != null && sncs.kantarListesi.Length > 0)
                            {
                                adet = 0;
                                hata = 0;
                                foreach (dbaFirmaKantarListesi item in sncs.kantarListesi)
                                {
                                    try
                                    {
                                        // All twelve string fields of the row are turned from null
                                        // into "" before the EXEC.
                                        if (item.adres == null)
                                        {
                                            item.adres = "";
                                        }
                                        if (item.adresIlce == null)
                                        {
                                            item.adresIlce = "";
                                        }
                                        if (item.adresIlli == null)
                                        {
                                            item.adresIlli = "";
                                        }
                                        if (item.firmaTuru == null)
                                        {
                                            item.firmaTuru = "";
                                        }
                                        if (item.firmaUnvan == null)
                                        {
                                            item.firmaUnvan = "";
                                        }
                                        if (item.kantarDurum == null)
                                        {
                                            item.kantarDurum = "";
                                        }
                                        if (item.kantarNo == null)
                                        {
                                            item.kantarNo = "";
                                        }
                                        if (item.kantarSeriNo == null)
                                        {
                                            item.kantarSeriNo = "";
                                        }
                                        if (item.kapasite == null)
                                        {
                                            item.kapasite = "";
                                        }
                                        if (item.yetkiBelgeNo == null)
                                        {
                                            item.yetkiBelgeNo = "";
                                        }
                                        if (item.yetkiBelgeTuru == null)
                                        {
                                            item.yetkiBelgeTuru = "";
                                        }
                                        if (item.firmaVergiNo == null)
                                        {
                                            item.firmaVergiNo = "";
                                        }

                                        // The parameter names do not all match the item fields:
                                        // ADRES_IL takes adresIlli and VERGI_NO takes
                                        // firmaVergiNo.
                                        komut = "EXEC dbo.UDHB_KantarListeKaydet   " +
                                            "@ADRES=@ADRES " +
                                            ",@ADRES_ILCE=@ADRES_ILCE" +
                                            ",@ADRES_IL=@ADRES_IL" +
                                            ",@FIRMA_TURU=@FIRMA_TURU" +
                                            ",@FIRMA_UNVAN=@FIRMA_UNVAN" +
                                            ",@KANTAR_DURUM=@KANTAR_DURUM" +
                                            ",@KANTAR_NO=@KANTAR_NO" +
                                            ",@KANTAR_SERINO=@KANTAR_SERINO" +
                                            ",@KAPASITE=@KAPASITE" +
                                            ",@YETKI_BELGE_NO=@YETKI_BELGE_NO" +
                                            ",@YETKI_BELGE_TURU=@YETKI_BELGE_TURU" +
                                            ",@VERGI_NO=@VERGI_NO" +
                                            ",@DURUM=" + durum + "" +
                                            ",@TARIH='" + tarih + "'";
                                        // StringMaxCut limits per field: 250 for ADRES and
                                        // FIRMA_UNVAN, 150 for ADRES_ILCE and ADRES_IL, 50 for
                                        // KAPASITE and YETKI_BELGE_TURU, and 100 for all the
                                        // others.
                                        con.Query<int>(komut, new
                                        {
                                            ADRES = StringMaxCut(item.adres, 250),
                                            ADRES_ILCE = StringMaxCut(item.adresIlce, 150),
                                            ADRES_IL = StringMaxCut(item.adresIlli, 150),
                                            FIRMA_TURU = StringMaxCut(item.firmaTuru, 100),
                                            FIRMA_UNVAN = StringMaxCut(item.firmaUnvan, 250),
                                            KANTAR_DURUM = StringMaxCut(item.kantarDurum, 100),
                                            KANTAR_NO = StringMaxCut(item.kantarNo, 100),
                                            KANTAR_SERINO = StringMaxCut(item.kantarSeriNo, 100),
                                            KAPASITE = StringMaxCut(item.kapasite, 50),
                                            YETKI_BELGE_NO = StringMaxCut(item.yetkiBelgeNo, 100),
                                            YETKI_BELGE_TURU = StringMaxCut(item.yetkiBelgeTuru, 50),
                                            VERGI_NO = StringMaxCut(item.firmaVergiNo, 100)
                                        }).FirstOrDefault();
                                        adet++;
                                        Application.DoEvents();
                                    }
                                    catch (Exception ex)
                                    {
                                        hata++;
                                        MemoYaz("kantarListesi catch:" + ex.Message, "", true, true, con);
                                    }
                                }
                                MemoYaz("kantarListesi Basarili:[" + adet + "]  Hatali:[" + hata + "] ", "", true, true, con);
                            }
                            else
                            {
                                MemoYaz("kantarListesi else Liste boş geldi ", "", true, true, con);
                            }
                            #endregion
                            Application.DoEvents();
                            #region yetkiBelgesiListesi
                            // This check stands on its own, so the yetki belgesi rows are stored
                            // even when kantarListesi was empty.
                            if (sncs != null && sncs.yetkiBelgesiListesi != null && sncs.yetkiBelgesiListesi.Length > 0)
                            {
                                adet = 0;
                                hata = 0;
                                foreach (dbaFirmaYetkiBelgesiListesi item in sncs.yetkiBelgesiListesi)
                                {
                                    try
                                    {
                                        // Seven of the fields are turned from null into "" here.
                                        if (item.firmaId == null)
                                        {
                                            item.firmaId = "";
                                        }
                                        if (item.unvan == null)
                                        {
                                            item.unvan = "";
                                        }
                                        if (item.vergiNo == null)
                                        {
                                            item.vergiNo = "";
                                        }
                                        if (item.belgeNo == null)
                                        {
                                            item.belgeNo = "";
                                        }
                                        if (item.belgeDurum == null)
                                        {
                                            item.belgeDurum = "";
                                        }
                                        if (item.gecerlilikTarihi == null)
                                        {
                                            item.gecerlilikTarihi = "";
                                        }
                                        if (item.verildigiTarih == null)
                                        {
                                            item.verildigiTarih = "";
                                        }
                                        // The procedure takes eight parameters plus the inlined
                                        // durum and tarih. GECERLILIK_TARIH and VERILDIGI_TARIH
                                        // are passed as strings, each with a limit of 50.
                                        komut = "EXEC dbo.UDHB_YetkiListeKaydet    @UNVAN=@UNVAN" +
                                            "   ,@VERGI_NO=@VERGI_NO" +
                                            "   ,@FIRMA_ID=@FIRMA_ID" +
                                            "  ,@BELGE_NO=@BELGE_NO" +
                                            "   ,@BELGE_DURUM=@BELGE_DURUM" +
                                            "   ,@BELGE_TURU=@BELGE_TURU" +
                                            "   ,@GECERLILIK_TARIH=@GECERLILIK_TARIH" +
                                            "   ,@VERILDIGI_TARIH=@VERILDIGI_TARIH" +
                                            "   ,@DURUM=" + durum + "" +
                                            "  ,@TARIH='" + tarih + "'  ";
                                        // Execute is used here instead of Query. Its affected-row
                                        // count is ignored, and FIRMA_ID is passed without
                                        // StringMaxCut.
                                        con.Execute(komut, new
                                        {
                                            UNVAN = StringMaxCut(item.unvan, 250),
                                            VERGI_NO = StringMaxCut(item.vergiNo, 100),
                                            FIRMA_ID = item.firmaId,
                                            BELGE_NO = StringMaxCut(item.belgeNo, 150),
                                            BELGE_DURUM = StringMaxCut(item.belgeDurum, 150),
                                            BELGE_TURU = StringMaxCut(item.belgeTuru, 50),
                                            GECERLILIK_TARIH = StringMaxCut(item.gecerlilikTarihi, 50),
                                            VERILDIGI_TARIH = StringMaxCut(item.verildigiTarih, 50)
                                        });
                                        adet++;
                                        Application.DoEvents();
                                    }
                                    catch (Exception ex)
                                    {
                                        hata++;
                                        MemoYaz("yetkiBelgesiListesi catch:" + ex.Message, "", true, true, con);
                                    }
                                }
                                MemoYaz("yetkiBelgesiListesi Basarili:[" + adet + "]  Hatali:[" + hata + "] ", "", true, true, con);
                            }
                            else
                            {
                                MemoYaz("yetkiBelgesiListesi   Hata:[" + sncs.sonucKodu + "] Acik:[" + sncs.sonucMesaji + "] ", "", true, true, con);
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            MemoYaz("yetkiBelgesiKantarSorgula catch:" + ex.Message, "", true, true, con);
                        }
                        Application.DoEvents();
                        #endregion



                        #region limanListesi
                        try
                        {
                            // Port rows are written by inline SQL rather than by a stored
                            // procedure, and then copied into KNT_KOD.
                            dbaLimanBilgileriSonuc snc = ws.limanSorgula(wsUser);
                            if (snc != null && snc.limanListesi != null && snc.limanListesi.Length > 0)
                            {
                                adet = 0;
                                hata = 0;
                                foreach (limanListesi item in snc.limanListesi)
                                {
                                    try
                                    {
                                        // Null kisaUnvan, unvan and vergiNo become "" before they
                                        // are cut below.
                                        if (item.kisaUnvan == null)
                                        {
                                            item.kisaUnvan = "";
                                        }
                                        if (item.unvan == null)
                                        {
                                            item.unvan = "";
                                        }
                                        if (item.vergiNo == null)
                                        {
                                            item.vergiNo = "";
                                        }
                                        // durumx becomes LIMANID_STATUS: "1" when the answer
                                        // carried limanId and "0" when limanIdSpecified is false.
                                        // In the latter case item.limanId is still sent as
                                        // LIMAN_ID, holding whatever value the row has without
                                        // that element.
                                        string durumx = "1";
                                        if (item.limanIdSpecified == false) { durumx = "0"; }

                                        // Here the results of StringMaxCut are written back into
                                        // the item, with limits 250, 150 and 100, and the item
                                        // fields are then used directly as parameters.
                                        item.unvan = StringMaxCut(item.unvan, 250);
                                        item.kisaUnvan = StringMaxCut(item.kisaUnvan, 150);
                                        item.vergiNo = StringMaxCut(item.vergiNo, 100);
                                        // Upsert keyed on LIMAN_ID: if any row has this id, it is
                                        // updated; otherwise one row is inserted. ACK is first set
                                        // to KISA_UNVAN and is rebuilt for the whole table after
                                        // the loop. The \r\n and tab characters only lay out the
                                        // text.
                                        komut = " IF (SELECT Count(*) FROM KNT_UDHB_LIMANSORGU WHERE LIMAN_ID=@LIMAN_ID) > 0\r\n                                                " +
                                                "BEGIN\r\n                                                    " +
                                                "UPDATE KNT_UDHB_LIMANSORGU SET LIMAN_ID=@LIMAN_ID, KISA_UNVAN=@KISA_UNVAN,  LIMANID_STATUS=" + durumx + ", \r\n\t\t\t" +
                                                "                                    UNVAN=@UNVAN, VERGI_NO=@VERGI_NO, ACK=@KISA_UNVAN, DURUM=" + durum + ", TARIH='" + tarih + "' WHERE LIMAN_ID=@LIMAN_ID;\r\n" +
                                                "                                                END\r\n                                                ELSE\r\n                                                 BEGIN\r\n                                                    " +
                                                "INSERT INTO KNT_UDHB_LIMANSORGU (LIMAN_ID ,KISA_UNVAN ,LIMANID_STATUS ,UNVAN ,VERGI_NO ,ACK ,DURUM ,TARIH) \r\n                                                        " +
                                                "VALUES (@LIMAN_ID, @KISA_UNVAN, " + durumx + " , @UNVAN ,  @VERGI_NO , @KISA_UNVAN ," + durum + " ,'" + tarih + "');\r\n                                                 END ";



                                        // Four values go as parameters. durumx, durum and tarih
                                        // are already in the text.
                                        con.Query<int>(komut, new
                                        {
                                            LIMAN_ID = item.limanId,
                                            KISA_UNVAN = item.kisaUnvan,
                                            UNVAN = item.unvan,
                                            VERGI_NO = item.vergiNo
                                        }).FirstOrDefault();
                                        adet++;
                                        Application.DoEvents();
                                    }
                                    catch (Exception ex)
                                    {
                                        hata++;
                                        // komut is logged too, so the exact statement that
                                        // failed appears in the log.
                                        MemoYaz("limanListesi catch 1:" + ex.Message, komut, true, true, con);
                                    }
                                }
                                // The summary is logged before ACK and KNT_KOD are rebuilt.
                                MemoYaz("limanListesi Basarili:[" + adet + "]  Hata:[" + hata + "] ", "", true, false, con);
                                #region acik
                                // These statements run once after the loop, and only when the list
                                // had rows.
                                try
                                {
                                    // Rebuilds ACK for every row in the table, not only for this
                                    // run's rows. T-SQL SUBSTRING starting at 0 with length 38
                                    // yields the first 37 characters. '|', '(' and ')' are then
                                    // removed, leading blanks are trimmed, and " (id)" is
                                    // appended. For example, UNVAN "ABC (X) LTD" with LIMAN_ID 5
                                    // gives "ABC X LTD (5)".
                                    con.Execute("UPDATE dbo.KNT_UDHB_LIMANSORGU SET ACK=LTRIM(REPLACE(REPLACE( REPLACE(SUBSTRING(UNVAN, 0, 38), '|',''),'(',''),')',''))+' ('+CAST(LIMAN_ID AS varchar(50))+')'  ");
                                    // All GRUP 10 rows of KNT_KOD are removed and refilled from
                                    // the port table: one row per port, with LIMAN_ID as both KODU
                                    // and OZELKOD1, and inserted in ACK order.
                                    con.Execute(" DELETE FROM KNT_KOD WHERE GRUP = 10 ");
                                    // Errors in these three statements are logged.
                                    con.Execute(" INSERT INTO KNT_KOD(KODU, GRUP, ACK, OZELKOD1, OZELKOD2) " +
                                                                            @"SELECT LIMAN_ID KODU, 10 AS GRUP, ACK, LIMAN_ID, VERGI_NO
                                  FROM dbo.KNT_UDHB_LIMANSORGU ORDER BY ACK");
                                }
                                catch (Exception ex)
                                {
                                    MemoYaz("limanListesi catch 2:" + ex.Message, "", true, true, con);
                                }
                                #endregion
                            }
                            else
                            {
                                // Reached when the answer is null or its port list is empty. It
                                // logs the service's result code and message.
                                MemoYaz("limanListesi   Hata:[" + snc.sonucKodu + "] Acik:[" + snc.sonucMesaji + "] ", "", true, true, con);
                            }
                        }
                        catch (Exception ex)
                        {
                            MemoYaz("limanListesi catch :" + ex.Message, "", true, false, con);
                        }
                        #endregion

                        #region tahakkuk
                        try
                        {
                            // Range(1, 5).Reverse() yields 5, 4, 3, 2, 1, so the months run from
                            // oldest to newest and the current month is never asked for. If today
                            // is in March, the calls cover October, November, December, January
                            // and February.
                            foreach (int ii in Enumerable.Range(1, 5).Reverse())
                            {
                                // simdi is read again on each pass, so a run that crosses midnight
                                // at a month boundary shifts the later months.
                                DateTime simdi = DateTime.Today;
                                var d2 = simdi.AddMonths(-1 * ii);
                                // Each month is one call that takes the year and month as numbers
                                // and returns a single record, tahakkukSorgu, not a list, so no
                                // adet or hata counts are kept here.
                                dbaTahakkukSorguSonuc snc = ws.tahakkukSorgula(wsUser, d2.Year, d2.Month);
                                if (snc != null && snc.tahakkukSorgu != null)
                                {
                                    try
                                    {
                                        // Null firmaId, odemeDurumu and odemeno become "" before
                                        // they are sent as parameters.
                                        if (snc.tahakkukSorgu.firmaId == null) { snc.tahakkukSorgu.firmaId = ""; }
                                        if (snc.tahakkukSorgu.odemeDurumu == null) { snc.tahakkukSorgu.odemeDurumu = ""; }
                                        if (snc.tahakkukSorgu.odemeno == null) { snc.tahakkukSorgu.odemeno = ""; }
                                        // The numbers are spliced in as text.
                                        // toplamTutar.ToString() follows the current culture, so a
                                        // comma decimal separator is turned into a dot; for
                                        // example, "1234,5" becomes 1234.5. DONEM is the year
                                        // padded to four digits followed by the month padded to
                                        // two, so month 7 becomes 07 and DONEM is six unquoted
                                        // digits. The payment dates are quoted in yyyy-MM-dd form.
                                        komut = "EXEC dbo.UDHB_TahakkukKaydet   @YIL= " + snc.tahakkukSorgu.yil.ToString() + "" +
                                            "  ,@AY = " + snc.tahakkukSorgu.ay.ToString() + "" +
                                            "  ,@BELGE_ADETI=" + snc.tahakkukSorgu.dbaBelgeAdedi.ToString() + "" +
                                            "  ,@FIRMA_ID = @FIRMA_ID" +
                                            "   ,@ODEME_BASLANGIC_TARIH = '" + snc.tahakkukSorgu.odemeBaslangicTarihi.ToString("yyyy-MM-dd") + "'" +
                                            "   ,@ODEME_BITIS_TARIH = '" + snc.tahakkukSorgu.odemeBitisTarihi.ToString("yyyy-MM-dd") + "'" +
                                            "   ,@ODEME_DURUM = @ODEME_DURUM" +
                                            "   ,@ODEME_NO = @ODEME_NO" +
                                            "   ,@TOPLAM_TUTAR = " + snc.tahakkukSorgu.toplamTutar.ToString().Replace(",", ".") + "" +
                                            "  ,@DONEM = " + snc.tahakkukSorgu.yil.ToString().PadLeft(4, '0') + "" + snc.tahakkukSorgu.ay.ToString().PadLeft(2, '0') + "" +
                                            "  ,@DURUM = " + durum + "" +
                                            "  , @TARIH='" + tarih + "' ";

                                        // Only FIRMA_ID, ODEME_DURUM (limit 150) and ODEME_NO
                                        // (limit 50) are Dapper parameters.
                                        con.Query<int>(komut, new
                                        {
                                            FIRMA_ID = snc.tahakkukSorgu.firmaId,
                                            ODEME_DURUM = StringMaxCut(snc.tahakkukSorgu.odemeDurumu, 150),
                                            ODEME_NO = StringMaxCut(snc.tahakkukSorgu.odemeno, 50)
                                        }).FirstOrDefault();
                                        Application.DoEvents();
                                    }
                                    catch (Exception ex)
                                    {
                                        MemoYaz("tahakkukSorgula catch1:" + ex.Message, komut, true, true, con);
                                    }
                                }
                                else
                                {
                                    // The ?. operators keep a null answer from throwing here; the
                                    // brackets are then simply left empty in the log.
                                    MemoYaz("tahakkukSorgula   Hata:[" + snc?.sonucKodu + "] Acik:[" + snc?.sonucMesaji + "] ", "", true, true, con);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception thrown by the service call itself lands here and ends
                            // the loop, so the remaining months are not asked for.
                            MemoYaz("tahakkukSorgula catch2:" + ex.Message, "", true, true, con);
                        }
                        Application.DoEvents();
                        #endregion



                        #region bildirimOzeti
                        try
                        {
                            // The same five past months, oldest first. Here the full DateTime d2
                            // is sent, keeping today's day of month. AddMonths clamps the day to
                            // the target month's length, so on the 31st a target month with 30
                            // days gives the 30th.
                            foreach (int ii in Enumerable.Range(1, 5).Reverse())
                            {
                                DateTime simdi = DateTime.Today;
                                var d2 = simdi.AddMonths(-1 * ii);
                                dbaYbKantarBildirimOzetSonuc sncp = ws.bildirimOzet(wsUser, d2);
                                #region bildirimOzeti
                                if (sncp != null && sncp.bildirimOzeti != null && sncp.bildirimOzeti.Length > 0)
                                {
                                    // Counters are reset per month, so each month logs its own
                                    // summary.
                                    adet = 0;
                                    hata = 0;
                                    foreach (dbaYbKantarBildirimOzeti item in sncp.bildirimOzeti)
                                    {
                                        try
                                        {
                                            // Null kantarNo and operatorNo become ""; they are
                                            // trimmed in the parameters below.
                                            if (item.kantarNo == null) { item.kantarNo = ""; }
                                            if (item.operatorNo == null) { item.operatorNo = ""; }

                                            // @TARTIM_TARIH is the queried date d2 and @TARIH
                                            // today's date.
                                            komut = "EXEC dbo.UDHB_BildirimOzetKaydet   @GECERLI_DBA_SAYI= " + item.gecerliDbaSayi.ToString() +
                                                            " ,@IPTAL_DBA_SAYI = " + item.iptalDbaSayi.ToString() +
                                                            " ,@KANTAR_NO =@KANTAR_NO " +
                                                            " ,@OPERATOR_NO=@OPERATOR_NO " +
                                                            " ,@TARTIM_TARIH ='" + d2.ToString("yyyy-MM-dd") + "' " +
                                                            " ,@DURUM=" + durum + "  , @TARIH='" + tarih + "' ";
                                            // gecerliDbaSayi and iptalDbaSayi are already in the
                                            // text. Only the two trimmed strings go as parameters.
                                            con.Query<int>(komut, new
                                            {
                                                KANTAR_NO = item.kantarNo.Trim(),
                                                OPERATOR_NO = item.operatorNo.Trim()
                                            }).FirstOrDefault();
                                            adet++;
                                            Application.DoEvents();
                                        }
                                        catch (Exception ex)
                                        {
                                            hata++;
                                            MemoYaz("bildirimOzeti catch2 ", ex.Message, true, true, con);
                                        }
                                    }
                                    MemoYaz("bildirimOzeti Basarili:[" + adet + "]  Hatali:[" + hata + "] ", "", true, true, con);
                                }
                                else
                                {
                                    // Reached for a null answer or an empty summary for that
                                    // month. The loop goes on with the next month.
                                    MemoYaz("bildirimOzeti   Hata:[" + sncp?.sonucKodu + "] Acik:[" + sncp?.sonucMesaji + "] ", "", true, true, con);
                                }
                                #endregion
                            }
                        }
                        catch (Exception ex)
                        {
                            // A throwing bildirimOzet call ends the loop here, so the remaining
                            // months are skipped.
                            MemoYaz("bildirimOzeti catch1 ", ex.Message, true, true, con);
                        }
                        Application.DoEvents();
                        #endregion



                        #region servisYetkiList
                        try
                        {
                            dbaServisYetkiSorguSonuc snc = ws.dbaServisYetkiSorgula(wsUser);
                            // When the list is present, this serial's stored rows are deleted
                            // first and then rebuilt from the answer, so an empty list clears them
                            // and saves nothing.
                            if (snc.servisYetkiList != null)
                            {
                                // The delete is limited to this grup and to serial_id equal to
                                // diskvolumeinteger, so rows stored under other serial ids stay.
                                con.Query<int>("delete from dbo.KNT_PARAMS WHERE grup='dba_servisYetkiList' and serial_id=@serial_id", new { serial_id = txtkantar.diskvolumeinteger });
                                foreach (dbaServisYetkiByFirmaId item in snc.servisYetkiList)
                                {
                                    // Field mapping: ack1 holds yetkiId, which dbaDBAIPTanilama
                                    // later reads back; ack2 aciklama; ack3 kayitTarihi; ack4
                                    // servisKullanici; ack5 sifre and unetNo joined by "||".
                                    knt_params prm = new knt_params();
                                    prm.grup = "dba_servisYetkiList";
                                    prm.ack1 = item.yetkiId;
                                    prm.ack2 = item.aciklama;
                                    prm.ack3 = item.kayitTarihi;
                                    prm.ack4 = item.servisKullanici;
                                    prm.ack5 = item.sifre + "||" + item.unetNo;
                                    prm.serial_id = txtkantar.diskvolumeinteger;
                                    // There is no per-item try here, so a throwing save ends the
                                    // loop at the outer catch and the later items are not stored.
                                    SaveKntParams(prm, con);
                                }
                            }
                            else
                            {
                                // Reached when servisYetkiList is null; it logs the service's
                                // result code and message.
                                MemoYaz("servisYetkiList Hata:[" + snc.sonucKodu + "] Acik:[" + snc.sonucMesaji + "] ", "", true, false, con);
                            }
                        }
                        catch (Exception ex)
                        {
                            MemoYaz("servisYetkiList catch 1:" + ex.Message, "", true, true, con);
                        }
                        #endregion
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The connection is out of scope here, so null is passed to MemoYaz.
                MemoYaz("dbaGetInfo catch 1:" + ex.Message, "", true, true, null);
            }
            MemoYaz("dbaGetInfo bitiş");
        }

        /// <summary>
        /// Asks the user for an IP through a modal dialog and, when one is given, sends it to
        /// dbaIpTanimlama with the stored yetki id, then saves each returned IP entry. The print
        /// timer is held for the whole time.
        /// </summary>
        private void dbaDBAIPTanilama(SqlCommand connection = null)
        {
            bool run = false;
            if (txtkantar.runfirmaKodu1.Trim() == "dba") run = true;
            if (txtkantar.runfirmaKodu2.Trim() == "dba") run = true;
            if (txtkantar.runfirmaKodu3.Trim() == "dba") run = true;
            if (!run) return;

            // The timer is stopped before the dialog opens so that its ticks do not run while the
            // dialog and the service call are in progress. The outer catch keeps the restart at
            // the end reachable when the body throws. The early return above leaves the timer
            // untouched.
            timerPrint.Stop();
            timerPrint.Enabled = false;
            MemoYaz("dbaDBAIPTanilama başladı..");
            try
            {
                #region password
                string ip = "";
                string dialogYetkiId = "";

                // After the dialog closes, xxIP goes into ip and xxyetkiID into dialogYetkiId.
                // They are read whatever the dialog result was.
                KantarWinService.view.dba.FormipTanimlama dialogForm = new KantarWinService.view.dba.FormipTanimlama();
                dialogForm.xxIP = ip;
                dialogForm.xxyetkiID = "";
                // ShowDialog blocks until the form closes. Its result is not checked, so closing
                // the dialog with a typed IP still sends it.
                dialogForm.ShowDialog();
                ip = dialogForm.xxIP.Trim();
                dialogYetkiId = dialogForm.xxyetkiID.Trim();
                dialogForm.Dispose();
                #endregion

                // An empty IP skips the service and the database entirely; only the end line is
                // logged.
                if (ip != "")
                {
                    #region service
                    // The client is set up exactly as in dbaGetInfo: the user name from _prod, and
                    // the password and URL chosen by dbasystem.
                    string username = txtkantar.dbaclientsusername_prod;
                    string password = (txtkantar.dbasystem == "test") ? txtkantar.dbaclientspassword_test : txtkantar.dbaclientspassword_prod;
                    string dbaURL = (txtkantar.dbasystem == "test") ? txtkantar.dbaclientsurl_test : txtkantar.dbaclientsurl_prod;
                    SqlConnection.ClearAllPools();
                    using (UdhbDbaServiceClient ws = new UdhbDbaServiceClient())
                    {
                        using (SqlConnection con = new SqlConnection(Baglan.connectionString()))
                        {
                            if (dbaURL.Trim() != "")
                            {
                                ws.Endpoint.Address = new EndpointAddress(dbaURL.Trim());
                            }
                            ws.ClientCredentials.UserName.UserName = username;
                            ws.ClientCredentials.UserName.Password = password;
                            wsDbaUser wsUser = new wsDbaUser();
                            wsUser.kullaniciAdi = username;
                            wsUser.sifre = password;


                            // GetAll loads every row of the table that knt_params maps to and
                            // filters in memory. The first row of grup dba_servisYetkiList is
                            // taken, whatever its serial_id. With no ORDER BY, which row counts as
                            // first when there are several is up to the database.
                            knt_params yetkiParam = con.GetAll<knt_params>().Where(x => x.grup == "dba_servisYetkiList").FirstOrDefault();




                            // Without a stored yetki row nothing is sent and nothing is logged
                            // except the end line.
                            if (yetkiParam != null)
                            {
                                // The stored ack1 takes precedence. The id typed in the dialog is
                                // used only when ack1 is empty after trimming.
                                string yetkiId = yetkiParam.ack1.Trim();
                                if (string.IsNullOrEmpty(yetkiId)) yetkiId = dialogYetkiId;
                                string ipId = "";

                                if (yetkiId.Trim() != "")
                                {
                                    try
                                    {
                                        MemoYaz("send ip  servisYetkiId:[" + yetkiId + "] prm:[" + yetkiParam.ack1.Trim() + "]  ip:[" + ip + "] ", "", true, false, con);
                                        // ipId is sent empty, and the dialog value ip is
                                        // passed twice. The call goes to a pool thread: on the UI thread a WCF
                                        // call under Mono can hang until its timeout.
                                        dbaIpTanimlamaSonuc snc = System.Threading.Tasks.Task.Run(() => ws.dbaIpTanimlama(wsUser, yetkiId, ipId, ip, ip)).GetAwaiter().GetResult();
                                        MemoYaz("send sonuc :[" + snc.sonucKodu + "]", "", true, false, con);
                                        // A sonucKodu of 0 counts as success. Any other code goes
                                        // to the else branch, which logs the code and message.
                                        if (snc != null && snc.sonucKodu == 0)
                                        {
                                            // Each returned entry is saved under grup
                                            // dba_servisYetkiIpList. Unlike the yetki list in
                                            // dbaGetInfo, older rows are not deleted first.
                                            foreach (dbaServisYetkiIpByYetkiId item in snc.servisYetkiIpList)
                                            {
                                                // A failing item is skipped silently, without a log
                                                // line, and the loop continues with the next entry.
                                                try
                                                {
                                                    knt_params prm = new knt_params();
                                                    prm.grup = "dba_servisYetkiIpList";
                                                    prm.ack1 = item.ipId;
                                                    prm.ack2 = item.yetkiId;
                                                    prm.ack3 = item.kayitTarihi;
                                                    prm.ack4 = item.ipBaslangic;
                                                    prm.ack5 = item.ipBitis;
                                                    prm.serial_id = txtkantar.diskvolumeinteger;
                                                    SaveKntParams(prm, con);
                                                    MemoYaz("dbaIpTanimlama  Id:[" + item.ipId + "]  ip:[" + item.ipBaslangic + "] tarih:[" + item.kayitTarihi + "] ", "", true, false, con);
                                                }
                                                catch { };
                                            }

                                        }
                                        else
                                            MemoYaz("dbaIpTanimlama  Hata:[" + snc.sonucKodu + "] Acik:[" + snc.sonucMesaji + "] ", "", false, false, con);

                                    }
                                    catch (Exception ex)
                                    {
                                        MemoYaz("dbaIpTanimlama catch:" + ex.Message, ex.Message, false, false, con);
                                    }
                                }
                                else
                                {
                                    // Reached when both the stored id and the dialog's id are
                                    // empty.
                                    MemoYaz("dbaDBAIPTanilama hata:" + yetkiId, yetkiId, false, false, con);
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                MemoYaz("dbaDBAIPTanilama catch 1:" + ex.Message);
            }
            MemoYaz("dbaDBAIPTanilama bitiş");
            // The timer is enabled and started again on every path that got past the run check,
            // including a skipped send or a caught exception.
            timerPrint.Enabled = true;
            timerPrint.Start();
        }

        /// <summary>
        /// The DBA pass of the timer thread. dbaDBAExecV2 hands the camera-less case to dbaDBAExec.
        /// </summary>
        private void dbDBARun()
        {
            dbaDBAExecV2();
        }

        /// <summary>
        /// Runs the command line in runcmd: the program, then its arguments.
        /// </summary>
        private void RunCmd()
        {
            try
            {
                // A blank runcmd does nothing.
                string cmd = txtkantar.runcmd.Trim();
                if (cmd == "") return;
                string program = cmd, arguments = "";
                // A leading quote marks a quoted program: the program is the text up to the next
                // quote, and the arguments are the rest, trimmed. For example, "my tool.exe" -s 1
                // gives the program my tool.exe and the arguments -s 1. With no closing quote, end
                // is -1, Substring throws, and the catch logs it.
                if (cmd.StartsWith("\""))
                {
                    int end = cmd.IndexOf('"', 1);
                    program = cmd.Substring(1, end - 1);
                    arguments = cmd.Substring(end + 1).Trim();
                }
                else if (cmd.Contains(" "))
                {
                    // Without quotes, the text is split at the first space, so prog.exe a b gives
                    // prog.exe and a b. A command with no space is all program and has no
                    // arguments.
                    program = cmd.Substring(0, cmd.IndexOf(' '));
                    arguments = cmd.Substring(cmd.IndexOf(' ') + 1).Trim();
                }
                // Process.Start returns without waiting, and the started process is not kept or
                // watched.
                System.Diagnostics.Process.Start(program, arguments);
            }
            catch (Exception ex)
            {
                // The raw runcmd text is logged with the error message.
                MemoYaz("RunCmd hata:" + ex.Message, txtkantar.runcmd, true);
            }
        }

        /// <summary>
        /// The document number in a code-11 answer: the longest run of digits in the message, 0 when there is none.
        /// </summary>
        private long GetUDHBOlcumBelgeNo(string mesaj)
        {
            // A null message is treated as "". Every run of digits is a match, and the longest one
            // wins. OrderByDescending is a stable sort, so among runs of equal length the first
            // one in the message is kept. For example, "kod 11 no 123456" gives "123456". With no
            // digits at all, FirstOrDefault returns null, which becomes "".
            string enUzun = System.Text.RegularExpressions.Regex.Matches(mesaj ?? "", "[0-9]+").Cast<System.Text.RegularExpressions.Match>()
                .Select(m => m.Value).OrderByDescending(v => v.Length).FirstOrDefault() ?? "";
            return StrTolong(enUzun);
        }
    }
}
