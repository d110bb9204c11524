/*
 * Runs the form's timed background work and the helpers it relies on. A timer tick calls
 * RunProcess, which uses the current second and minute to pick steps; it starts each step on its
 * own thread and joins it before going on, so steps started by one tick run one after another. The
 * despatch query step reads pending outgoing weighing rows and builds one request model per row
 * from the txtkantar settings and the receiving firm record, then sends it to the web service.
 * Every step reports through MemoYaz, which prepends to labelMessage and can also write a SQL log
 * row or a monthly text file. The Str* converters, RunValue and FillDataTable swallow most parse
 * and database failures and return a default value instead.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using KantarWinService.models;
using KantarWinService.models.melrerel;
using KantarWinService.models.epostaService;
using KantarWinService.models.kantar;
using KantarWinService.SovosServiceReference;
using KantarWinService.Tools;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Windows.Forms;
using File = System.IO.File;



namespace KantarWinService

{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Sends one taxpayer-query request per pending outgoing row. It runs only when one of the
        /// three run codes in txtkantar equals the code checked below; otherwise it returns without
        /// logging anything. Start and end messages go to the memo and the SQL log. A failure that
        /// escapes the row loop is logged once under catch01, before the end message.
        /// </summary>
        private void Sovosforiba_MukellefSorgulama()
        {
            if (txtkantar.runfirmaKodu1 == "sovosforiba13" || txtkantar.runfirmaKodu2 == "sovosforiba13" || txtkantar.runfirmaKodu3 == "sovosforiba13")
            {
                MemoYaz("SovosForiba13 başladı", "", true);

                try
                {
                    // The service credentials are read once before the loop and reused for every
                    // row.
                    var _clientURL = txtkantar.clientsurl;
                    var _clientPassword = txtkantar.clientspassword;
                    var _clientUsername = txtkantar.clientsusername;

                    // Selects rows whose HES is 0 and whose KASA is not blank after a left trim,
                    // in ANAH order. The LEFT join to KNT_BASF adds the user name and keeps rows
                    // that have no matching user. Nothing in this method changes HES or KASA, so a
                    // later call selects the same rows again unless they change.
                    string komut2 = @" SELECT ck.*, basf.ADI adisoyad
                                    FROM  dbo.KNT_CIKIS ck
                                        LEFT OUTER JOIN dbo.KNT_BASF basf ON basf.KODU=ck.KULLANICIREF
                                    WHERE (1=1) AND (HES=0) and (LTRIM(KASA)<>'') ORDER BY ck.ANAH  ";

                    // This one connection serves the query, the per-row firm lookups and the log
                    // inserts for the whole loop.
                    using (SqlConnection conn1 = new SqlConnection(Baglan.connectionString()))
                    {
                        var data_cikis = conn1.Query<KNT_CIKIS>(komut2).ToList();
                        if (data_cikis != null && data_cikis.Count > 0)
                        {
                            foreach (var item_cikis in data_cikis)
                            {
                                // DoEvents lets the form handle pending window messages between
                                // rows, so a long loop does not freeze the display.
                                Application.DoEvents();
                                // msg collects this row's error text. If it is non-empty after the
                                // try blocks, the row gets exactly one error log entry below.
                                string msg = "";
                                // The row's own guId, trimmed, serves as the request GUID and also
                                // as part of the PDF file name, so the two always match.
                                string generate_newGuid = item_cikis.guId.Trim();
                                var clearSenderName = tools.ConvertTurkishChar(item_cikis.kodu.ToLower());

                                Entegre_eirsaliyeler.SovosModel.SovosTextModel _sovosText = new Entegre_eirsaliyeler.SovosModel.SovosTextModel();

                                try
                                {
                                    // The path is dba_pdf_konum, a backslash, then the plate and
                                    // the GUID joined by an underscore, plus ".pdf". For example,
                                    // plate "P1" and GUID "g1" give "<folder>\P1_g1.pdf".
                                    _sovosText._fileAndPath = txtkantar.dba_pdf_konum + "\\" + item_cikis.plk.Trim() + "_" + generate_newGuid.Trim() + ".pdf";
                                    _sovosText._clientURL = _clientURL;


                                    //Alıcı Firma
                                    KNT_FIRMA kFirma = conn1.QueryFirstOrDefault<KNT_FIRMA>("SELECT TOP 1 * FROM KNT_FIRMA where KOD=@kodu2", new { kodu2 = item_cikis.kodu2.Trim() });
                                    // When no firm matches kodu2, a new empty KNT_FIRMA is used,
                                    // so the customer block reads its default field values. If a
                                    // string field there is null, its Trim throws and the row ends
                                    // in the outer catch with that message.
                                    if (kFirma == null) kFirma = new KNT_FIRMA();

                                    //Gön.Firma İlgili ve tedarikçi firma yetkili
                                    var girilgi = adsoyadayir(item_cikis.gel.Trim());
                                    // adsoyadayir splits gel, from the line above, into the driver
                                    // name fields, and splits the firm's ILGILI into the customer
                                    // contact fields.
                                    var firilgi = adsoyadayir(kFirma.ILGILI.Trim());

                                    _sovosText._vknTckn = txtkantar.specialcode1.Trim();
                                    _sovosText._kullanici = _clientUsername.Trim();
                                    _sovosText._sifre = _clientPassword.Trim();
                                    _sovosText._gbEtiketi = txtkantar.specialcode2.Trim();
                                    _sovosText._pkEtiketi = txtkantar.specialcode3.Trim();
                                    // The query window covers the whole calendar day of tar2, from
                                    // 00:00:00 to 23:59:59 of that date, whatever time of day tar2
                                    // itself carries.
                                    _sovosText._baslangicDate = new DateTime(item_cikis.tar2.Year, item_cikis.tar2.Month, item_cikis.tar2.Day, 0, 0, 0);
                                    _sovosText._bitisDate = new DateTime(item_cikis.tar2.Year, item_cikis.tar2.Month, item_cikis.tar2.Day, 23, 59, 59);
                                    // The invoice ID and the driver GSM are sent empty. The unit
                                    // is fixed to "KGM" and the quantity is the row's net value.
                                    _sovosText._faturaID = "";
                                    _sovosText._newGuid = generate_newGuid;
                                    _sovosText._urun_kodu = item_cikis.kodu1;
                                    _sovosText._urun_adi = item_cikis.CINS.Trim();
                                    _sovosText._miktar = item_cikis.net;
                                    _sovosText._birim = "KGM";
                                    _sovosText._sofor_adi = girilgi[0].Trim();
                                    _sovosText._sofor_soyadi = girilgi[1].Trim();
                                    _sovosText._sofor_gsm = "";
                                    _sovosText._sofor_tckn = item_cikis.gIt.Trim();
                                    _sovosText._plaka_no = item_cikis.plk.Trim();
                                    _sovosText._dorse_no = item_cikis.plkdorse.Trim();
                                    _sovosText._anah = item_cikis.anah.ToString();
                                    _sovosText._makbuzno = item_cikis.mak.Trim();

                                    //gönderen Firma
                                    _sovosText._firma._id = "1";
                                    // The sending firm comes entirely from txtkantar settings. Its
                                    // code and its tax number are both the _vknTckn value taken
                                    // from specialcode1. Its city name is looked up from the
                                    // numeric code in specialcode15, with 0 used when that code
                                    // does not parse.
                                    _sovosText._firma._kodu = _sovosText._vknTckn;
                                    _sovosText._firma._unvan = txtkantar.specialcode4.Trim();
                                    _sovosText._firma._adres = txtkantar.specialcode5.Trim();
                                    _sovosText._firma._vergi_daire = txtkantar.specialcode6.Trim();
                                    _sovosText._firma._vergi_no = _sovosText._vknTckn;
                                    _sovosText._firma._ilkodu = txtkantar.specialcode15.Trim();
                                    _sovosText._firma._sehiradi = tools.GetCityName(StrToInt(txtkantar.specialcode15.Trim(), 0));
                                    _sovosText._firma._binaadi = txtkantar.specialcode13.Trim();
                                    _sovosText._firma._postakodu = txtkantar.specialcode10.Trim();
                                    _sovosText._firma._ilcesemtadi = txtkantar.specialcode14.Trim();
                                    _sovosText._firma._kapino = txtkantar.specialcode12.Trim();
                                    _sovosText._firma._caddesokak = txtkantar.specialcode13.Trim();
                                    _sovosText._firma._sube = txtkantar.specialcode11.Trim();
                                    _sovosText._firma._ulke = txtkantar.specialcode7.Trim();
                                    _sovosText._firma._telefon = txtkantar.specialcode8.Trim();
                                    _sovosText._firma._fax = "";
                                    _sovosText._firma._eposta = txtkantar.specialcode9.Trim();
                                    _sovosText._firma._yetkili_adi = txtkantar.specialcode19.Trim();
                                    _sovosText._firma._yetkili_soyadi = txtkantar.specialcode20.Trim();
                                    _sovosText._firma._websiteUri = txtkantar.specialcode16.Trim();

                                    // The customer block is filled from the KNT_FIRMA row. Its id,
                                    // code and tax number all take VERGINO, and its contact name
                                    // parts come from splitting ILGILI.
                                    _sovosText._musteri._id = kFirma.VERGINO.Trim();
                                    _sovosText._musteri._kodu = kFirma.VERGINO.Trim();
                                    _sovosText._musteri._unvan = kFirma.ACK.Trim();
                                    _sovosText._musteri._adres = kFirma.ADR1.Trim();
                                    _sovosText._musteri._vergi_daire = kFirma.VERGIDAIRE.Trim();
                                    _sovosText._musteri._vergi_no = kFirma.VERGINO.Trim();
                                    _sovosText._musteri._ilkodu = kFirma.IL.Trim();
                                    _sovosText._musteri._sehiradi = tools.GetCityName(StrToInt(kFirma.IL.Trim(), 0));
                                    _sovosText._musteri._binaadi = kFirma.SEMT.Trim();
                                    _sovosText._musteri._postakodu = kFirma.TIP.Trim();
                                    _sovosText._musteri._ilcesemtadi = kFirma.ILCE.Trim();
                                    _sovosText._musteri._kapino = "";
                                    _sovosText._musteri._caddesokak = kFirma.ADR2.Trim();
                                    _sovosText._musteri._sube = kFirma.FIRMNAME.Trim();
                                    _sovosText._musteri._ulke = kFirma.ACK1.Trim();
                                    _sovosText._musteri._telefon = kFirma.TEL.Trim();
                                    _sovosText._musteri._fax = "";
                                    _sovosText._musteri._eposta = kFirma.EPOSTA.Trim();
                                    _sovosText._musteri._yetkili_adi = firilgi[0].Trim();
                                    _sovosText._musteri._yetkili_soyadi = firilgi[1].Trim();
                                    _sovosText._musteri._websiteUri = kFirma.ACK2.Trim();

                                    // The shipment party is copied field by field from the
                                    // customer, so both blocks in the request carry the same
                                    // values. Changing the customer mapping above changes both of
                                    // them.
                                    _sovosText._sevkiyat._id = _sovosText._musteri._id;
                                    _sovosText._sevkiyat._kodu = _sovosText._musteri._kodu;
                                    _sovosText._sevkiyat._unvan = _sovosText._musteri._unvan;
                                    _sovosText._sevkiyat._adres = _sovosText._musteri._adres;
                                    _sovosText._sevkiyat._vergi_daire = _sovosText._musteri._vergi_daire;
                                    _sovosText._sevkiyat._vergi_no = _sovosText._musteri._vergi_no;
                                    _sovosText._sevkiyat._ilkodu = _sovosText._musteri._ilkodu;
                                    _sovosText._sevkiyat._sehiradi = _sovosText._musteri._sehiradi;
                                    _sovosText._sevkiyat._binaadi = _sovosText._musteri._binaadi;
                                    _sovosText._sevkiyat._postakodu = _sovosText._musteri._postakodu;
                                    _sovosText._sevkiyat._ilcesemtadi = _sovosText._musteri._ilcesemtadi;
                                    _sovosText._sevkiyat._kapino = _sovosText._musteri._kapino;
                                    _sovosText._sevkiyat._caddesokak = _sovosText._musteri._caddesokak;
                                    _sovosText._sevkiyat._sube = _sovosText._musteri._sube;
                                    _sovosText._sevkiyat._ulke = _sovosText._musteri._ulke;
                                    _sovosText._sevkiyat._telefon = _sovosText._musteri._telefon;
                                    _sovosText._sevkiyat._fax = _sovosText._musteri._fax;
                                    _sovosText._sevkiyat._eposta = _sovosText._musteri._eposta;
                                    _sovosText._sevkiyat._yetkili_adi = _sovosText._musteri._yetkili_adi;
                                    _sovosText._sevkiyat._yetkili_soyadi = _sovosText._musteri._yetkili_soyadi;
                                    _sovosText._sevkiyat._websiteUri = _sovosText._musteri._websiteUri;


                                    try
                                    {
                                        // When jsondisk is "1", the finished model is serialized
                                        // to JSON and written to logfolder as <mak>_<anah>.txt
                                        // before the call. This overwrites any earlier file with
                                        // the same name. A write failure is ignored, so the
                                        // service call still runs.
                                        if (txtkantar.jsondisk == "1")
                                        {
                                            try
                                            {
                                                string electroMessage = Newtonsoft.Json.JsonConvert.SerializeObject(_sovosText);
                                                File.WriteAllText(string.Format("{0}{1}{2}_{3}.txt", txtkantar.logfolder, "\\", item_cikis.mak, item_cikis.anah), electroMessage);
                                            }
                                            catch (Exception ex_88)
                                            {
                                            }
                                        }
                                        // CheckedSSL() is evaluated for each row and passed along
                                        // with the model. Only a non-null reply is logged as
                                        // processed; a null reply is neither logged nor treated as
                                        // an error.
                                        var _msg = new Entegre_eirsaliyeler.SovosModel.SovosService.DespatchWebService().MukellefSorgula(_sovosText, CheckedSSL());
                                        if (_msg != null)
                                        {
                                            MemoYaz("Irsaliye Plaka: işlendi", "", true, false, conn1);
                                        }
                                    }
                                    catch (Entegre_eirsaliyeler.SovosForiba.CheckConnParamException ex)
                                    {
                                        // The catches run from most specific to least: first the
                                        // parameter-check exception, then the typed processing
                                        // fault, whose Detail carries the message, then any other
                                        // FaultException. The typed fault must come before the
                                        // plain one because FaultException<T> derives from
                                        // FaultException.
                                        if (ex != null)
                                        {
                                            msg = ex.Message.Trim();
                                        }
                                    }
                                    catch (FaultException<SovosServiceReference.ProcessingFault> ex_11)
                                    {
                                        if (ex_11 != null)
                                        {
                                            msg = ex_11.Detail.Message.Trim();
                                        }
                                    }
                                    catch (FaultException ex_22)
                                    {
                                        if (ex_22 != null)
                                        {
                                            msg = ex_22.Message.Trim();
                                        }
                                    }
                                    catch (Exception ex_33)
                                    {
                                        // Only this general case also writes the full exception
                                        // text, including the stack trace, to the memo. The other
                                        // cases keep just the message.
                                        if (ex_33 != null)
                                        {
                                            msg = ex_33.Message.Trim();
                                            MemoYaz(ex_33.ToString());
                                        }

                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Failures while building the model, such as in the firm
                                    // lookup or on a null field, are caught here and reported the
                                    // same way as service errors.
                                    msg = ex.Message.Trim();
                                }

                                // The entry carries the plate, the receipt number and ANAH, with
                                // the error text in the second field. It is written to SQL through
                                // the shared connection.
                                if (msg.Trim() != "")
                                {
                                    MemoYaz(string.Format("HATA Line2806: Plaka:{0}  Mak:{1}  anah:{2} error", item_cikis.plk, item_cikis.mak, item_cikis.anah), "Error:" + msg + " ", true, false, conn1);
                                }
                                Application.DoEvents();
                            }
                        }
                    }
                    Application.DoEvents();
                }
                catch (Exception ex)
                {
                    // This is reached when the query or the connection fails. The inner
                    // exception's message is added when there is one; the null-conditional leaves
                    // that part empty otherwise.
                    MemoYaz("SovosForiba13 catch01:" + ex.Message, "inner:" + ex.InnerException?.Message, true);
                }

                MemoYaz("SovosForiba13 bitti", "", true);
            }
        }



        /// <summary>
        /// Manual trigger for the despatch send step. The timer is stopped only while the thread is
        /// created and started, then restarted at once. The thread is not joined, so it can still
        /// be running when the next tick starts the same step.
        /// </summary>
        private void btnTestYap_Click(object sender, EventArgs e)
        {
            timerPrint.Stop();
            try
            {
                Thread th01 = new Thread(Sovosforiba_Eirsaliye_Gonder);
                th01.Start();
            }
            catch { }
            timerPrint.Start();
        }


        /// <summary>
        /// The menu's exit item just delegates to the close button's handler.
        /// </summary>
        private void çıkışToolStripMenuItem_Click(object sender, EventArgs e)
        {
            btnClose_Click(sender, e);
        }
        /// <summary>
        /// True means the timer is currently on: the call stops the timer and shows the start
        /// caption. False starts the timer and shows the stop caption. Each call prepends a status
        /// line with CR LF to labelMessage. Callers pass timerPrint.Enabled, so each call toggles
        /// the state.
        /// </summary>
        private void TimerStartStop(bool OnOff)
        {
            if (OnOff == true)
            {
                timerPrint.Enabled = false;
                timerPrint.Stop();
                btnStartStop.Text = "Başlat";
                labelMessage.Text = Convert.ToChar(13).ToString() + Convert.ToChar(10).ToString() + "VeriOkuma kapali..." + labelMessage.Text;
            }
            else
            {
                timerPrint.Enabled = true;
                timerPrint.Start();
                btnStartStop.Text = "Durdur";
                labelMessage.Text = Convert.ToChar(13).ToString() + Convert.ToChar(10).ToString() + "VeriOkuma Aktif" + labelMessage.Text;
            }
        }
        /// <summary>
        /// Asks for a login only when datelogin is not after today. A successful login sets
        /// datelogin to tomorrow, which skips the prompt for the rest of today. For example, a
        /// login on day D stores D+1, and on D+1 the check D+1 &gt; D+1 fails, so the prompt
        /// returns. A failed or cancelled login hides the form without toggling the timer.
        /// </summary>
        private void btnStartStop_Click(object sender, EventArgs e)
        {
            bool checkLoginForm = false;
            if (datelogin > DateTime.Today)
            {
                checkLoginForm = true;
            }
            else
            {
                FormLogin loginForm = new FormLogin();
                loginForm.BuildVersion = BuildVersion;

                loginForm.ShowDialog();

                checkLoginForm = loginForm.closeResult;

                loginForm.Close();
                loginForm.Dispose();
            }

            if (checkLoginForm)
            {
                datelogin = DateTime.Today.AddDays(1);
                TimerStartStop(timerPrint.Enabled);
            }
            else
            {
                this.Hide();
            }

        }

        private void btnMinimumButton_Click(object sender, EventArgs e)
        {
            // Setting datelogin three days back means the next start/stop click asks for a login
            // again; the form is then hidden.
            datelogin = DateTime.Today.AddDays(-3);
            this.Hide();
        }

        /// <summary>
        /// Creates the folder when it is missing; CreateDirectory also builds any missing parent
        /// folders.
        /// </summary>
        private static void Klasor(string path)
        {
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);

        }
        /// <summary>
        /// Central log sink. It always prepends a timestamped line to labelMessage. With SqlYaz it
        /// inserts a KNT_LOGO_HATA_LOG row, and with diskYaz it appends to a monthly text file.
        /// Every failure, including one in the label update, is swallowed, so logging never throws
        /// to its caller.
        /// </summary>
        private void MemoYaz(string Mesaj, string mesaj2 = "", bool SqlYaz = false, bool diskYaz = false, SqlConnection connection = null, int LineNo = 0, decimal cikis_anah = 0)
        {
            try

            {
                Application.DoEvents();
                labelMessage.Text = System.DateTime.Now.ToString(" dd.MM.yyyy HH:mm:ss") + " >> " + Mesaj + "\r\n" + labelMessage.Text;
                if (SqlYaz)
                {
                    try
                    {
                        KNT_LOGO_HATA_LOG akyazlog = new KNT_LOGO_HATA_LOG();
                        akyazlog.HATA = Mesaj;
                        akyazlog.JSN = mesaj2;
                        // cikis_anah goes through its string form into StrToInt. A whole value
                        // such as 125 stores 125, but a value with a fractional part, such as
                        // 12.5, fails Convert.ToInt32 and stores 0.
                        akyazlog.CIKIS_ANAH = StrToInt(cikis_anah.ToString(), 0);
                        akyazlog.TARIH = DateTime.Now;

                        // With no connection passed, a new one is opened just for this insert.
                        // Passing the caller's connection avoids that cost for each message.
                        if (connection == null)
                        {
                            using (SqlConnection conn1 = new SqlConnection(Baglan.connectionString()))
                            {
                                try
                                { conn1.Insert(akyazlog); }
                                catch
                                { }
                            }
                        }
                        else
                        {
                            try
                            { connection.Insert(akyazlog); }
                            catch
                            { }
                        }
                    }
                    catch
                    { }
                }


                if (diskYaz)
                {
                    try
                    {
                        // The folder name is "C:\KANTAR" with the year and month appended directly
                        // in yyyy-MM form, so each month gets a new folder and a new
                        // KantarHata.txt. Each line starts with LineNo, then the message, then
                        // "Detail:" and mesaj2.
                        string folderPath = @"C:\KANTAR" + DateTime.Today.ToString("yyyy-MM");
                        Klasor(folderPath);
                        if (File.Exists(folderPath + @"\KantarHata.txt"))
                        {
                            File.AppendAllText(folderPath + @"\KantarHata.txt", "LineNo :" + LineNo.ToString() + ": " + Mesaj + " Detail:" + mesaj2 + "\r\n");
                        }
                        else
                        {
                            File.WriteAllText(folderPath + @"\KantarHata.txt", "LineNo :" + LineNo.ToString() + ": " + Mesaj + " Detail:" + mesaj2 + "\r\n");
                        }
                    }
                    catch { }
                }
            }
            catch
            {
            }
            Application.DoEvents();
        }
        /// <summary>
        /// Upserts one KNT_PARAMS row keyed by grup, ack1 and serial_id. Null text fields become
        /// empty strings first, so the key comparison and the insert get values. serial_id must not
        /// be null: its Trim would throw, and the outer catch would end the method silently without
        /// saving.
        /// </summary>
        private void SaveKntParams(knt_params model, SqlConnection connection = null)
        {
            Application.DoEvents();
            try
            {
                if (model.grup == null) model.grup = "";
                if (model.ack1 == null) model.ack1 = "";
                if (model.ack2 == null) model.ack2 = "";
                if (model.ack3 == null) model.ack3 = "";
                if (model.ack4 == null) model.ack4 = "";
                if (model.ack5 == null) model.ack5 = "";
                // A blank serial_id is replaced with this machine's diskvolumeinteger setting,
                // which ties the row to the current machine.
                if (model.serial_id.Trim() == "") model.serial_id = txtkantar.diskvolumeinteger;

                // The existing-row branch updates tarih, ack2 to ack5 and durum. The insert branch
                // writes only grup, ack1 to ack5 and serial_id, so tarih and durum are not
                // supplied for a new row.
                string sqlInsert = @" IF (SELECT Count(*) FROM KNT_PARAMS WHERE grup=@grup and ack1=@ack1 and serial_id=@serial_id ) > 0 " +
                    " BEGIN " +
                    "    UPDATE KNT_PARAMS SET " +
                    "    tarih=@tarih,grup=@grup, ack1=@ack1, ack2=@ack2, ack3=@ack3, ack4=@ack4, ack5=@ack5, durum=@durum " +
                    "    WHERE grup=@grup and ack1=@ack1 and serial_id=@serial_id" +
                    " END " +
                    " ELSE " +
                    " BEGIN " +
                    "    insert into KNT_PARAMS (grup,ack1,ack2,ack3,ack4,ack5, serial_id)" +
                    "    VALUES (@grup,@ack1,@ack2,@ack3,@ack4,@ack5, @serial_id)" +
                    " END";

                try
                {
                    var dv = new { id = model.id, tarih = model.tarih, grup = model.grup, ack1 = model.ack1, ack2 = model.ack2, ack3 = model.ack3, ack4 = model.ack4, ack5 = model.ack5, durum = model.durum, serial_id = model.serial_id };
                    if (connection == null)
                    {
                        using (SqlConnection conn1 = new SqlConnection(Baglan.connectionString()))
                        {
                            conn1.Execute(sqlInsert, dv);
                        }
                    }
                    else
                    {
                        connection.Execute(sqlInsert, dv);
                    }
                }
                catch (Exception ex)
                {
                    // SQL errors are logged with grup and ack1 as the detail and do not reach the
                    // caller.
                    MemoYaz("SaveKntParams hata:" + ex.Message, model.grup + " " + model.ack1, true);
                }

            }
            catch
            {
            }
            Application.DoEvents();
        }
        /// <summary>
        /// Converts using the current culture's number format. Text that does not parse yields
        /// Varsayilan, while null yields 0, because Convert.ToDecimal returns 0 for a null string.
        /// </summary>
        public decimal StrToDecimal(string S, decimal Varsayilan = 0)
        {
            decimal rs;
            try
            {
                rs = Convert.ToDecimal(S);
            }
            catch
            {
                rs = Varsayilan;
            }
            return rs;
        }
        /// <summary>
        /// Trims before converting. A null S throws on Trim inside the try, so it also returns
        /// Varsayilan. The fallback is an int widened to double.
        /// </summary>
        public double StrToDouble(string S, int Varsayilan)
        {
            double rs = 0;
            try
            {
                rs = Convert.ToDouble(S.Trim());
            }
            catch { rs = Varsayilan; }
            return rs;
        }
        /// <summary>
        /// Parses with the culture named by dil; for example, "tr-TR" reads day.month.year order.
        /// An unknown culture name throws from the CultureInfo constructor, which sits outside any
        /// try. Varsayilan is parsed first, so rs already holds it if S fails.
        /// </summary>
        public DateTime StrToDate(string S, string Varsayilan, string dil)
        {
            CultureInfo currCulture = new CultureInfo(dil);
            DateTime rs = new DateTime();
            try
            {
                rs = Convert.ToDateTime(Varsayilan, currCulture);
            }
            catch { }

            try
            {
                rs = Convert.ToDateTime(S, currCulture);
            }
            catch
            {
                try
                {
                    // When S fails, the fallback is Varsayilan parsed with dil, as above. If that
                    // fails too, TryParse leaves DateTime.MinValue.
                    DateTime.TryParse(Varsayilan, currCulture, DateTimeStyles.None, out rs);
                }
                catch { }
            }
            return rs;
        }

        /// <summary>
        /// StrToInt("abc", 5) returns 5 and "12.5" also returns Varsayilan. StrToInt(null, 5)
        /// returns 0, because Convert.ToInt32 maps a null string to 0 without throwing.
        /// </summary>
        public int StrToInt(string S, int Varsayilan = 0)
        {
            int rs = 0;
            try
            {
                rs = Convert.ToInt32(S);
            }
            catch
            {
                rs = Varsayilan;
            }
            return rs;
        }
        /// <summary>
        /// Parses as a double and then truncates toward zero, so "12.9" gives 12 and "-1.5" gives
        /// -1. Any parse failure gives 0.
        /// </summary>
        public long StrTolong(string S)
        {
            long rs = 0;
            try
            {
                rs = (long)Convert.ToDouble(S);
            }
            catch { rs = 0; }
            return rs;
        }
        /// <summary>
        /// Accepts only "true" or "false", in any letter case and with surrounding spaces allowed.
        /// "1" or "yes" return Varsayilan, and null returns false.
        /// </summary>
        public bool StrToBool(string S, bool Varsayilan)
        {
            bool rs = false;
            try
            {
                rs = Convert.ToBoolean(S);
            }
            catch
            {
                rs = Varsayilan;
            }
            return rs;
        }
        /// <summary>
        /// Works like the three-argument overload until S fails to parse under dil. Then
        /// Varsayilan, not S, is parsed again under digerDil, and if that also fails the result is
        /// DateTime.MinValue. For example, with S "bad" and a Varsayilan valid only in digerDil:
        /// the first Varsayilan parse fails, S fails, and the second Varsayilan parse gives the
        /// result.
        /// </summary>
        public DateTime StrToDate(string S, string Varsayilan, string dil, string digerDil)
        {
            CultureInfo currCulture = new CultureInfo(dil);
            DateTime rs = new DateTime();
            try
            {
                rs = Convert.ToDateTime(Varsayilan, currCulture);
            }
            catch { }
            try
            {
                rs = Convert.ToDateTime(S, currCulture);
            }
            catch
            {
                currCulture = new CultureInfo(digerDil);
                try
                {
                    rs = Convert.ToDateTime(Varsayilan, currCulture);
                }
                catch
                {
                    rs = new DateTime();
                }
            }
            return rs;
        }
        /// <summary>
        /// Always reopens conn: an open connection is closed first, so the command runs on a fresh
        /// open, and conn is left closed afterwards on success or failure. With valueOnOff "exec"
        /// (letter case and spaces ignored) it runs a non-query and returns 0. Otherwise it returns
        /// the first cell as an int, or 0 when that cell is blank or not an integer. Errors go to
        /// Sorgular.logyaz with the SQL text, and the method returns 0.
        /// </summary>
        public int RunValue(string sql, SqlConnection conn, string valueOnOff)
        {
            int result = 0;
            SqlCommand command = new SqlCommand(sql, conn);
            try
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();

                if (valueOnOff.ToLower().Trim() == "exec")
                {
                    command.ExecuteNonQuery();
                }
                else
                {
                    // A DBNull cell gives an empty string and therefore 0. With no rows,
                    // ExecuteScalar returns null and ToString throws; that ends in the catch,
                    // which logs it and returns 0.
                    string rmsg = command.ExecuteScalar().ToString();
                    if (rmsg == null || rmsg.Trim() == "")
                    {
                        rmsg = "0";
                    }
                    result = StrToInt(rmsg, 0);
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                Sorgular.logyaz("RunValue", sql + "   Error:" + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Fills a DataTable from query and tries twice. On any exception the connection is closed
        /// and the same query runs once more with a new command. A second failure is swallowed and
        /// the table is returned as it stands, which can be empty. sqlConn is closed on return in
        /// every path.
        /// </summary>
        public DataTable FillDataTable(string query, SqlConnection sqlConn)
        {
            DataTable dt = new DataTable();
            try
            {
                SqlCommand command = new SqlCommand(query, sqlConn);
                // Closing before opening lets a connection left in a non-closed state, such as
                // Broken, be reopened, since Open needs a closed connection.
                if (sqlConn.State != ConnectionState.Open)
                {
                    sqlConn.Close();
                    sqlConn.Open();
                }
                SqlDataAdapter adp = new SqlDataAdapter(command);
                adp.Fill(dt);
                sqlConn.Close();
                adp.Dispose();
            }
            catch
            {
                sqlConn.Close();


                SqlCommand command = new SqlCommand(query, sqlConn);

                try
                {
                    if (sqlConn.State != ConnectionState.Open)
                    {
                        sqlConn.Close();
                        sqlConn.Open();
                    }
                    SqlDataAdapter adp = new SqlDataAdapter(command);
                    adp.Fill(dt);
                    sqlConn.Close();
                    adp.Dispose();
                }
                catch
                {
                    sqlConn.Close();
                }
            }
            return dt;
        }

        public string StringMaxCut(string GelenStr, int MaxLen)
        {
            // A null input is treated as empty, which gives an empty result.
            if (GelenStr == null) GelenStr = "";
            string key = "";
            // Trims, drops single and double quotes, and returns at most MaxLen characters,
            // trimmed: "ab'cd" with MaxLen 3 gives "abc". Padding comes after the quotes are
            // removed, so Substring always stays in range.
            GelenStr = GelenStr.Trim().Replace("'", "").Replace("\"", "").PadRight(MaxLen + 2, ' ');
            key = GelenStr.Substring(0, MaxLen).Trim();
            return key;
        }

        /// <summary>
        /// Sets durum to 1 on each pending order row of this machine. It selects quaberenEmirler
        /// rows with durum 0 for VolumeSerialNumber (empty when null), in id order, and updates
        /// them one by one through Dapper.Contrib. A failed update skips that row and moves on.
        /// CheckEmirlerRun blocks a second run while one is in progress; it is cleared after the
        /// try, so an exception does not leave it set.
        /// </summary>
        private void CheckEmirler()
        {
            if (CheckEmirlerRun == true) return;
            CheckEmirlerRun = true;
            Application.DoEvents();
            try
            {
                string query_emirler = " select * from quaberenEmirler where durum=0 and serial_id=@serial_id order by id ";
                using (SqlConnection conn1 = new SqlConnection(Baglan.connectionString()))
                {
                    var list_emirler = conn1.Query<quaberenEmirler>(query_emirler, new { serial_id = VolumeSerialNumber ?? "" }).ToList();
                    //Emir döndür;
                    if (list_emirler != null && list_emirler.Count > 0)
                    {
                        foreach (var item_emirler in list_emirler)
                        {
                            Application.DoEvents();
                            try
                            {
                                item_emirler.durum = 1;
                                conn1.Update(item_emirler);
                            }
                            catch (Exception ex)
                            {
                            }
                            Application.DoEvents();
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
            }
            CheckEmirlerRun = false;
            Application.DoEvents();
        }
        private void timerPrint_Tick(object sender, EventArgs e)
        {
            RunProcess();
        }

        /// <summary>
        /// Scheduler for one timer tick. Each step fires on ticks whose current second, or minute,
        /// is divisible by its period. For example, at second 0 the 5-, 10-, 16- and 33-second
        /// steps all fire, while at second 48 only the 16-second steps fire, since 48 % 5 = 3. Each
        /// step runs on a new thread that is joined before the next step, so the tick handler waits
        /// until every chosen step ends. A step can fire on several ticks within one matching
        /// second if the timer ticks that often.
        /// </summary>
        private void RunProcess()
        {
            DateTime dt = DateTime.Now;

            int mid5 = dt.Second % 5;
            int mid10 = dt.Second % 10;
            int mid16 = dt.Second % 16;
            int mid33 = dt.Second % 33;

            int mid10_m = dt.Minute % 10;
            string HourValue = dt.Hour.ToString();

            if (mid5 == 0)
            {
                MemoYaz("Veri Kontrol kod1:" + txtkantar.runfirmaKodu1 + "  kod2:" + txtkantar.runfirmaKodu2 + "  kod3:" + txtkantar.runfirmaKodu3 + "  ");
            }

            if (mid5 == 0)
            {
                // CheckEmirler runs every five seconds, before the info and integration steps.
                var th01 = new Thread(CheckEmirler);
                th01.Start();
                th01.Join();
            }

            //Akilliprogram Bilgi
            if (mid5 == 0)
            {
                // infoRunOk lets GetInfo run once, on the first five-second mark after the flag is
                // set. The flag is cleared before the thread starts.
                if (infoRunOk == true)
                {
                    infoRunOk = false;
                    var th01 = new Thread(GetInfo);
                    th01.Start();
                    th01.Join();
                }
            }
            // Hourly info run: it needs infoRunOk false, a minute divisible by ten, and an
            // infoRunTime different from the current hour. For example, at 14:00 with infoRunTime
            // "13" it runs and stores "14", so 14:10 to 14:50 are skipped and the next run comes
            // at 15:00.
            if (mid10_m == 0 && infoRunOk == false && infoRunTime != HourValue)
            {
                infoRunTime = HourValue;
                var th01 = new Thread(GetInfo);
                th01.Start();
                th01.Join();
            }



            //MONİSAP
            if (txtkantar.runfirmaKodu1 == "monisap_gratis" || txtkantar.runfirmaKodu2 == "monisap_gratis" || txtkantar.runfirmaKodu3 == "monisap_gratis")
            {
                // Each integration runs only when one of the three run codes matches its own code.
                // Here the delivery step runs every 16 seconds and the order fetch every 33.
                if (mid16 == 0)
                {
                    MemoYaz("MoniSapCreateDelivery tetiklendi.." + dateCreateDelivery.ToString("HH:mm:ss"));
                    var th01 = new Thread(MoniSapCreateDelivery);
                    th01.Start();
                    th01.Join();
                }
                if (mid33 == 0)
                {
                    var th01 = new Thread(MoniSapGetOrders);
                    th01.Start();
                    th01.Join();
                }
            }
            //SOVOS Foriba
            if (txtkantar.runfirmaKodu1 == "sovosforiba13" || txtkantar.runfirmaKodu2 == "sovosforiba13" || txtkantar.runfirmaKodu3 == "sovosforiba13")
            {
                // The despatch send step runs every 16 seconds under its run code. It is the same
                // method the test button starts.
                if (mid16 == 0)
                {
                    Thread th01 = new Thread(Sovosforiba_Eirsaliye_Gonder);
                    th01.Start();
                    th01.Join();
                }
            }
            //DBA
            if (mid10 == 0)
            {
                if (txtkantar.runfirmaKodu1 == "dba" || txtkantar.runfirmaKodu2 == "dba" || txtkantar.runfirmaKodu3 == "dba")
                {
                    MemoYaz("DBA tetiklendi.." + dateCreateDelivery.ToString("HH:mm:ss"));
                    var th01 = new Thread(dbDBARun);
                    th01.Start();
                    th01.Join();
                }
            }


            //AKILLIPROGRAM Entegrasyon
            if (txtkantar.runfirmaKodu1 == "akilliprogram2025" || txtkantar.runfirmaKodu2 == "akilliprogram2025" || txtkantar.runfirmaKodu3 == "akilliprogram2025")
            {
                if (mid16 == 0)
                {
                    MemoYaz("Akilli tetiklendi.." + dateCreateDelivery.ToString("HH:mm:ss"));
                    var th01 = new Thread(SendAkilli_Eirsaliye);
                    th01.Start();
                    th01.Join();
                    var th02 = new Thread(GetInfo);
                    th02.Start();
                    th02.Join();
                }
            }


            //Eposta Gönderme İşlemi (DBA)
            if (mid33 == 0)
            {
                // The e-mail step runs every 33 seconds, and only when the firm, user name and
                // password in eposta are all non-empty.
                if (eposta._firma != "" && eposta._username != "" && eposta._password != "")
                {
                    MemoYaz("DBA Eposta tetiklendi " + dateCreateDelivery.ToString("HH:mm:ss"));
                    var th03 = new Thread(dbaEpostaGonder);
                    th03.Start();
                    th03.Join();
                }
            }

            //Flutter Mobil
            if (mid10_m == 0 && wwwTimer != dt.Minute.ToString())
            {
                // wwwTimer remembers the minute of the last run, so the mobile sync runs once per
                // ten-minute mark. For example, after a run at minute 20 it skips the rest of that
                // minute and runs again at 30.
                wwwTimer = dt.Minute.ToString();
                var th10 = new Thread(wwFlutterMobil);
                th10.Start();
                th10.Join();
            }
            if (mid5 == 0)
            {
                // The mobile weight step runs on every five-second mark.
                var th12 = new Thread(wwFlutterMobilKg);
                th12.Start();
                th12.Join();
            }

            //Yenileme İşlemi
            if (dt > datetimer)
            {
                // Once datetimer has passed, it is moved three days ahead and the form is hidden.
                datetimer = DateTime.Now.AddDays(3);
                Application.DoEvents();
                this.Hide();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Splits a full name on single spaces. Every word but the last goes into the first part,
        /// each followed by a space, and the last word becomes the surname. "Aa Bb Cc" gives ["Aa
        /// Bb ", "Cc"], and the single word "Aa" gives ["", "Aa"]. When the last piece is blank, as
        /// with the trailing space in "Aa " giving ["Aa ", "Aa "], the first part is repeated as
        /// the surname. Callers trim both parts.
        /// </summary>
        public string[] adsoyadayir(string adisoyadi)
        {
            string ad = "";
            string soyad = "";
            string[] parcalar = adisoyadi.Split(' ');
            for (int i = 0; i < parcalar.Length; i++)
            {
                if (i != parcalar.Length - 1)
                {
                    ad += parcalar[i] + " ";
                }
                else
                {
                    soyad += parcalar[i];
                }
            }
            string[] adsoyad = new string[2];
            adsoyad[0] = ad;
            if (soyad.Trim() != "")
            {
                adsoyad[1] = soyad;
            }
            else
            {
                adsoyad[1] = ad;
            }

            return adsoyad;
        }

        /// <summary>
        /// Clicking the label does the same as clicking the menu item, by calling its click
        /// handler.
        /// </summary>
        private void label1_Click(object sender, EventArgs e)
        {
            toolStripMenuItem2_Click(sender, e);
        }
    }
}
