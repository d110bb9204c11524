/*
 * Runs a notification-area form that, on timer ticks, sends unposted weighing rows from the
 * KNT_CIKIS table to a remote SOAP service and then pulls orders back from it. The delivery pass
 * reads every row with HES=0 and posts each one as a create-delivery request. A row is marked
 * HES=1 when the reply carries a positive document number, or a message of type s, w or i. After
 * each delivery pass, a get-orders call hands every returned order row to helper.CreateDelivery on
 * one SQL connection. CreateDeliveryRun and dateCreateDelivery together block re-entry and keep
 * the start of one pass at least six minutes after the start of the previous one. The window opens
 * only after a login that stays valid for ten days.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.ServiceModel;
using System.Net;
using System.Data;
using Dapper;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using KantarWinService.Models;
using KantarWinService.Models.monisap;
using KantarWinService.Tools;
using KantarWinService.ServiceReferenceGratis;
using KantarWinService.models.kantar;
using KantarWinService.models.epostaService;
using Newtonsoft.Json;
using System.Reflection;

namespace KantarWinService
{
    public partial class MainForm : Form

    {
        /// <summary>
        /// Settings parsed as JSON from dbKantar.txt in the constructor; they give the service URL,
        /// user name, password and the diskvolumeinteger value.
        /// </summary>
        private dbKantartxt txtkantar;
        /// <summary>
        /// Keeps this default instance when eposta.txt does not exist; otherwise the constructor
        /// replaces it with that file's JSON content.
        /// </summary>
        private eposta eposta = new eposta();
        /// <summary>
        /// Assembly version text, shown in the start balloon and handed to the login form.
        /// </summary>
        private string BuildVersion;
        /// <summary>
        /// The application base directory with trailing slashes and backslashes trimmed; both
        /// settings files are looked up in it.
        /// </summary>
        private string directoryPath;
        /// <summary>
        /// Copied from txtkantar.diskvolumeinteger when the form is built.
        /// </summary>
        private string VolumeSerialNumber;
        // GetInfo runs on the first five-second tick, then hourly (see RunProcess).
        private bool infoRunOk = true;
        /// <summary>
        /// datelogin skips the login dialog while it is later than today. dateCreateDelivery is the
        /// earliest time the next delivery pass may start. datetimer is set when monitoring starts
        /// and again after a login.
        /// </summary>
        private DateTime dateCreateDelivery, datelogin, datetimer;
        /// <summary>
        /// CreateDeliveryRun is the busy flag of the delivery pass. It is set on entry and cleared
        /// on every exit path, so a second call returns at once while a pass is running.
        /// </summary>
        private bool CreateDeliveryRun, dbaDBAOk, CheckEmirlerRun;
        private string infoRunTime = "", wwwTimer = "";

        /// <summary>
        /// File.ReadAllText throws if dbKantar.txt is missing, so the form cannot be built without
        /// it. eposta.txt is optional and is read only when it exists.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            directoryPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            BuildVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            txtkantar = JsonConvert.DeserializeObject<dbKantartxt>(File.ReadAllText(Path.Combine(directoryPath, "dbKantar.txt")));
            string epostaFile = Path.Combine(directoryPath, "eposta.txt");
            if (File.Exists(epostaFile)) eposta = JsonConvert.DeserializeObject<eposta>(File.ReadAllText(epostaFile));
            VolumeSerialNumber = txtkantar.diskvolumeinteger;
        }

        /// <summary>
        /// Hides the tray icon before exiting, so that no stale icon is left in the notification
        /// area.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            notifyIconPrint.Visible = false;
            Application.Exit();
        }

        /// <summary>
        /// Sends the menu item through the same login check as a double-click on the tray icon.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            notifyIconPrint_DoubleClick(sender, e);
        }

        /// <summary>
        /// Starts monitoring. It clears the busy flag and restarts the timer; Start sets Enabled
        /// back to true, so the Enabled=false line first puts the timer into a known stopped state.
        /// It then attaches the context menu and shows the start balloon.
        /// </summary>
        private void Use_Notify(object sender, EventArgs e)
        {

            MemoYaz("Veri Kontrol");

            CreateDeliveryRun = false;
            timerPrint.Enabled = false;
            timerPrint.Start();

            notifyIconPrint.ContextMenuStrip = this.contextMenuStrip;
            notifyIconPrint.ShowBalloonTip(2, "Veri Okuma Başladı", "KantarWinService" + BuildVersion + " Servisi Aktif...", ToolTipIcon.Info);

            UpdateAkilliDB();

            // Setting datelogin three days in the past makes the first opening of the window ask
            // for a login. Setting dateCreateDelivery five seconds ahead makes the first delivery
            // pass wait five seconds.
            datelogin = DateTime.Now.AddDays(-3);
            dateCreateDelivery = DateTime.Now.AddSeconds(5);
            datetimer = DateTime.Now.AddSeconds(2);
        }

        /// <summary>
        /// A minimized window is hidden, so only the tray icon remains. Normal and maximized states
        /// show it again.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            //if the form is minimized  
            //hide it from the task bar  
            if (FormWindowState.Minimized == this.WindowState) this.Hide();
            if (this.WindowState == FormWindowState.Normal) this.Show();
            if (FormWindowState.Maximized == this.WindowState) this.Show();
        }

        /// <summary>
        /// Opens the window only after a login, unless an earlier login is still valid. closeResult
        /// from FormLogin decides the outcome, and a failed or cancelled login hides the form.
        /// </summary>
        private void notifyIconPrint_DoubleClick(object sender, EventArgs e)
        {
            bool checkLoginForm = false;
            // datelogin is compared with today's midnight. A login made on day D sets it to D+10
            // at midnight, so the dialog is skipped through day D+9 and is shown again on day
            // D+10, when the two values are equal.
            if (datelogin > DateTime.Today)
            {
                checkLoginForm = true;
            }
            else
            {
                FormLogin f = new FormLogin();
                f.BuildVersion = BuildVersion;
                f.ShowDialog();
                checkLoginForm = f.closeResult;
                f.Close();
                f.Dispose();
            }

            if (checkLoginForm)
            {
                // A successful login is valid for ten days, and datetimer is pushed ten minutes
                // ahead.
                datelogin = DateTime.Today.AddDays(10);
                datetimer = DateTime.Now.AddMinutes(10);
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }        

        /// <summary>
        /// Empties the log text box and moves focus back to it.
        /// </summary>
        private void btnTemizle_Click(object sender, EventArgs e)
        {
            labelMessage.Clear();
            labelMessage.Focus();
        }

        /// <summary>
        /// Turns any XmlSerializer-compatible object into indented XML text. A null value gives an
        /// empty string instead of an exception.
        /// </summary>
        public string Serialize<T>(T value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // A new XmlSerializer is built for typeof(T) on every call. Because the XmlWriter
            // writes into a StringWriter, the XML declaration reports utf-16.
            XmlSerializer xmlserializer = new XmlSerializer(typeof(T));
            using (StringWriter stringWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings
                {
                    Indent = true, // Enable indentation
                };
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    xmlserializer.Serialize(writer, value);
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Calls the get-orders operation by posting the serialized request XML straight to the URL
        /// with Basic authentication, without the generated SOAP client. The request carries a
        /// fixed date window and one blank order row.
        /// </summary>
        private void MoniSapGetOrdersXML_old()
        {

            string Turl = txtkantar.clientsurl;
            string Tpass = txtkantar.clientspassword;
            string Tuser = txtkantar.clientsusername;

            ZkantarFmGetOrders Inp = new ZkantarFmGetOrders();
            Inp.IvBastar = "2024-01-01";
            Inp.IvBtstar = "2025-01-31";
            Inp.IvName = "";
            Inp.IvKunnr = "";

            ZkantarSGetOrders C1 = new ZkantarSGetOrders();
            C1.Kantarfisno = "";
            C1.Ddate = "";
            C1.Dtime = "";
            C1.Customer = "";
            C1.Customerno = "";
            C1.Id = "";
            C1.Kg1 = 0;
            C1.Kg2 = 0;
            C1.Netagirlik = 0;
            C1.Product = "";
            C1.Productno = "";
            C1.Trucknumber = "";
            C1.Ordernumber = "";

            Inp.EtOut = new ZkantarSGetOrders[1];
            Inp.EtOut[0] = C1;


            // The request object is turned into XML through Serialize, so its element names come
            // from the XmlSerializer mapping of ZkantarFmGetOrders.
            string data = Serialize(Inp);

            byte[] dataStream;
            dataStream = System.Text.Encoding.ASCII.GetBytes(data);
            // The operation name is appended to the configured base URL as a path segment.
            String _url = Turl + "/ZkantarFmGetOrders";
            HttpWebRequest _HttpWebRequest = (HttpWebRequest)WebRequest.Create(_url);
            _HttpWebRequest.ContentType = "text/xml;charset=utf-8";
            // The Basic header value is base64 of "user:password" in UTF-8. For example, user "a"
            // and password "b" give "YTpi".
            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(Tuser + ":" + Tpass));
            _HttpWebRequest.Headers.Add("Authorization", "Basic " + encoded);

            _HttpWebRequest.Method = "POST";
            // The request text goes into the request stream before GetResponse is called;
            // GetResponse is what sends the request and waits for the reply.
            using (StreamWriter streamWriter = new StreamWriter(_HttpWebRequest.GetRequestStream()))
            {
                streamWriter.Write(data);
                streamWriter.Flush();
                streamWriter.Close();
            }
            // GetResponse throws a WebException on a non-success HTTP status, and this method does
            // not catch it.
            HttpWebResponse _HttpWebResponse = (HttpWebResponse)_HttpWebRequest.GetResponse();
            using (StreamReader streamReader = new StreamReader(_HttpWebResponse.GetResponseStream()))
            {
                string jsonString = streamReader.ReadToEnd();
            }

        }

        /// <summary>
        /// Calls get-orders through the generated client with a fixed date window and one filled-in
        /// sample order row. Each returned row is then passed to helper.CreateDelivery. Any failure
        /// outside the per-row handling is logged, and the end line is logged in every case.
        /// </summary>
        private void FetchGetOrders_old()
        {
            try
            {
                MemoYaz("FetchGetOrders başladı", "", true);

                string Turl = txtkantar.clientsurl;
                string Tpass = txtkantar.clientspassword;
                string Tuser = txtkantar.clientsusername;

                System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(Turl);

                BasicHttpsBinding basicHttpBinding = new BasicHttpsBinding();
                basicHttpBinding.Security.Mode = BasicHttpsSecurityMode.Transport;
                basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                // The client takes its binding from the configuration entry ZKANTAR_WS_MAIN_BND
                // and its address from the configured URL.
                ZKANTAR_WS_MAINClient client = new ZKANTAR_WS_MAINClient("ZKANTAR_WS_MAIN_BND", endpointAddress);

                client.ClientCredentials.UserName.UserName = "SERVICE_USER_PLACEHOLDER";
                client.ClientCredentials.UserName.Password = "SERVICE_PASSWORD_PLACEHOLDER";

                ZkantarFmGetOrders Inp = new ZkantarFmGetOrders();
                Inp.IvBtstar = "2025-05-01";
                // The request window runs from IvBastar 2020-01-01 to IvBtstar 2025-05-01.
                Inp.IvBastar = "2020-01-01";
                Inp.IvName = "";
                Inp.IvKunnr = "";

                List<ZkantarSGetOrders> C1 = new List<ZkantarSGetOrders>();

                ZkantarSGetOrders C22 = new ZkantarSGetOrders();
                C22.Kantarfisno = "001";
                C22.Ddate = "2025-03-25";
                C22.Dtime = "12:10:15";
                C22.Trucknumber = "01ABC123";
                C22.Customerno = "123";
                C22.Customer = "ADA LTD";
                C22.Id = "0";
                C22.Kg1 = 100;
                C22.Kg2 = 250;
                C22.Netagirlik = 150;
                C22.Ordernumber = "002";
                C22.Product = "KARPUZ";
                C22.Productno = "K002";
                C1.Add(C22);

                Inp.EtOut = C1.ToArray();

                ZkantarFmGetOrdersResponse result = client.ZkantarFmGetOrders(Inp);

                // If result.EtOut is null, the foreach below throws, and the outer catch logs the
                // error.
                if (result != null)
                {
                    using (SqlConnection conn = new SqlConnection(Baglan.connectionString()))
                    {
                        // Each returned order is written through helper.CreateDelivery on the
                        // shared connection. An exception on one row is logged and the rest still
                        // get written.
                        foreach (ZkantarSGetOrders row in result.EtOut)
                        {
                            try
                            {
                                new helper().CreateDelivery(row, conn);
                            }
                            catch (Exception ex)
                            {
                                MemoYaz("FetchGetOrders Ordernumber:[" + row.Ordernumber + "] catch:" + ex.Message, "", true);
                            }

                        }
                        // Errors from Close are ignored; the using block disposes the connection
                        // anyway.
                        try
                        {
                            conn.Close();
                        }
                        catch
                        {

                        }

                    }
                }
            }
            catch (Exception emsg)
            {

                // Logs failures in building the client, in the service call, or in opening the
                // connection.
                MemoYaz("FetchGetOrders catch:" + emsg.Message, "", true);
            }

            MemoYaz("FetchGetOrders bitti", "", true);
        }

        private void MoniSapCreateDelivery()
        {

            // The busy flag is checked before the time gate, so a call made during a pass leaves
            // that pass's state alone.
            if (CreateDeliveryRun) { return; }
            CreateDeliveryRun = true;

            DateTime timeMor1 = DateTime.Now;

            // Time gate: dateCreateDelivery is the earliest start of the next pass. Use_Notify sets
            // it five seconds ahead, and the end of each pass sets it six minutes after that pass
            // started. A gated call clears the busy flag so that a later tick can pass.
            if (timeMor1 < dateCreateDelivery)
            {
                CreateDeliveryRun = false;
                MemoYaz("MoniSapCreateDelivery çalışıyor..returned", "", true);
                Application.DoEvents();
                return;
            }

            // The timer is stopped for the whole pass, so no ticks fire while rows are being sent.
            timerPrint.Enabled = false;
            // During the run the gate is moved one day back; a nested call is stopped by the busy
            // flag above.
            dateCreateDelivery = timeMor1.AddDays(-1);

            try
            {

                MemoYaz("MoniSapCreateDelivery başladı", "", true);

                // Picks only weighings with HES=0, in ANAH order. ordernumber is the guid of the
                // first QUABEREN_SozlesmeHareket row with the same contract number (ACK), or ''
                // when there is none. CONVERT style 23 gives the date as yyyy-mm-dd.
                string Tsql = "  SELECT \r\n                                        MAK as fisno,\r\n                                        PLK as trucknumber,\r\n                                        CONVERT(VARCHAR, TAR2, 23) as ddate,\r\n                                        SAAT2 as dtime,\r\n                                        CINS as product,\r\n                                        MUS as customer,\r\n                                        KODU1 as productno,\r\n                                        KODU2 as customerno,\r\n                                        ISNULL((select top 1 guid from dbo.QUABEREN_SozlesmeHareket WHERE sozno=ck.ACK),'') as ordernumber,\r\n                                        TART1 as kg1,\r\n                                        TART2 as kg2,\r\n                                        NET as netkg,\r\n                                        GUID as guidstr,\r\n                                        ACK as sozno\r\n                                FROM KNT_CIKIS ck\r\n                                WHERE (1=1) AND (HES=0) ORDER BY ANAH ";

                // One connection serves both the query and the per-row updates; Dapper opens it
                // when needed.
                using (SqlConnection conn = new SqlConnection(Baglan.connectionString()))
                {

                    // Dapper maps each column to a monisap property by its alias, for example MAK
                    // to fisno and NET to netkg.
                    List<monisap> mlist = conn.Query<monisap>(Tsql).ToList();

                    if (mlist != null)
                    {
                        if (mlist.Count > 0)
                        {

                            string Turl = txtkantar.clientsurl;
                            string Tpass = txtkantar.clientspassword;
                            string Tuser = txtkantar.clientsusername;

                            EndpointAddress endpointAddress = new EndpointAddress(Turl);


                            // Only the first five characters of the URL decide the binding. A URL
                            // shorter than five characters makes Substring throw, and the outer
                            // catch logs it as catch001.
                            string tmpurl = Turl.Substring(0, 5).ToLower().Trim();
                            // This client comes from the configuration entry with the configured
                            // URL. The https branch keeps it as it is, and the http branch
                            // replaces it with one built on the code-made binding.
                            ZKANTAR_WS_MAINClient client = new ZKANTAR_WS_MAINClient("ZKANTAR_WS_MAIN_BND", endpointAddress);

                            if (tmpurl == "https")
                            {
                                BasicHttpsBinding basicHttpBinding = new BasicHttpsBinding();
                                basicHttpBinding.Security.Mode = BasicHttpsSecurityMode.Transport;
                                basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                            }
                            else
                            {
                                // The configured binding needs https; plain http sends Basic
                                // credentials without transport security.
                                BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
                                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                                basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                                client = new ZKANTAR_WS_MAINClient(basicHttpBinding, endpointAddress);
                            }



                            // Credentials are set after the binding is chosen, so whichever client
                            // remains sends them.
                            client.ClientCredentials.UserName.UserName = Tuser;
                            client.ClientCredentials.UserName.Password = Tpass;

                            // Each row has its own try block. A failing row is logged and keeps
                            // HES=0, so the next pass picks it up again while the remaining rows
                            // are still sent.
                            foreach (monisap item in mlist)
                            {
                                Application.DoEvents();

                                try
                                {
                                    MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]", "", true);

                                    ZkantarFmCreateDelivery request = new ZkantarFmCreateDelivery();

                                    var IsOrder = new ZkantarSCreateDelivery();
                                    IsOrder.Kantarfisno = item.fisno;
                                    IsOrder.Ddate = item.ddate;
                                    // Trim removes the spaces around the time. A null dtime
                                    // throws, and the row is logged under CatchError.
                                    IsOrder.Dtime = item.dtime.Trim();
                                    // Ordernumber is the contract guid from the query, or an empty
                                    // string when no contract row matches.
                                    IsOrder.Ordernumber = item.ordernumber;
                                    IsOrder.Customer = item.customer;
                                    IsOrder.Customerno = item.customerno;
                                    IsOrder.Productno = item.productno;
                                    IsOrder.Product = item.product;
                                    IsOrder.Trucknumber = item.trucknumber;
                                    // Id carries the contract number ACK.
                                    IsOrder.Id = item.sozno;
                                    // Math.Truncate cuts off the fractional part of the weights;
                                    // 1234.7 kg is sent as 1234.
                                    IsOrder.Kg1 = Math.Truncate(item.kg1);
                                    IsOrder.Kg2 = Math.Truncate(item.kg2);
                                    IsOrder.Netagirlik = Math.Truncate(item.netkg);
                                    request.IsOrder = IsOrder;


                                    Application.DoEvents();
                                    ZkantarFmCreateDeliveryResponse result = client.ZkantarFmCreateDelivery(request);

                                    // A null or empty EvVbeln becomes "0", so it can never count
                                    // as a created delivery.
                                    string Hata = "0";

                                    if (string.IsNullOrEmpty(result.EvVbeln))
                                    {
                                        Hata = "0";
                                    }
                                    else
                                    {
                                        Hata = result.EvVbeln;
                                    }

                                    // The trimmed document number goes through StrToDecimal, and
                                    // only a value above zero is treated as success.
                                    decimal VBeln = StrToDecimal(Hata.Trim());


                                    if (VBeln > 0)
                                    {
                                        // The document number is stored twice, as text in
                                        // ONAYLAYAN and as a number in FISREF. The row is matched
                                        // by its GUID, and HES=1 removes it from the next query.
                                        int yy = conn.Execute("UPDATE KNT_CIKIS SET HES=1, ONAYLAYAN=@onaylayan, FISREF=@fisref  WHERE GUID=@guid", new { onaylayan = VBeln.ToString(), fisref = VBeln, guid = item.guidstr });

                                        // yy is the number of updated rows. It is logged only when
                                        // a row actually changed.
                                        if (yy > 0) { MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  işlendi..", "", true); }
                                    }
                                    else
                                    {
                                        bool hataX = false;
                                        // If EtMessages is empty, msg1 is null, and reading
                                        // msg1.Type throws inside the try below; the row is then
                                        // logged with the fixed message. If EtMessages itself is
                                        // null, FirstOrDefault throws outside that try, and the
                                        // row-level catch logs it.
                                        Bapiret2 msg1 = result.EtMessages.FirstOrDefault();
                                        string tmsg1 = "";
                                        try
                                        {
                                            // Message types s, w and i count as handled. The
                                            // dotless "ı" is also accepted because ToLower uses
                                            // the current culture, and under Turkish culture "I"
                                            // lowers to "ı".
                                            if (msg1.Type.ToLower().Trim() == "s") hataX = true;
                                            if (msg1.Type.ToLower().Trim() == "w") hataX = true;
                                            if (msg1.Type.ToLower().Trim() == "ı") hataX = true;
                                            if (msg1.Type.ToLower().Trim() == "i") hataX = true;

                                            tmsg1 = msg1.Message;

                                        }
                                        catch
                                        {
                                            hataX = false;
                                            tmsg1 = "Hata kodu SAP boş geldi..";
                                        }

                                        if (hataX == true)
                                        {
                                            // A handled message without a document number still
                                            // sets HES=1, with an empty ONAYLAYAN and FISREF 0, so
                                            // the row is not sent again.
                                            int yy = conn.Execute("UPDATE KNT_CIKIS SET HES=1, ONAYLAYAN='', FISREF=0  WHERE GUID=@guid", new { guid = item.guidstr });

                                            if (yy > 0) { MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  işlendi..", "", true); }
                                        }
                                        else
                                        {
                                            // Any other message type, or a missing one, leaves the
                                            // row at HES=0 with the reason logged, and the row is
                                            // retried on the next pass.
                                            MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  hata:" + tmsg1, "", true);
                                        }



                                    }
                                    Application.DoEvents();
                                }
                                catch (Exception emsg)
                                {
                                    Application.DoEvents();
                                    MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  CatchError:" + emsg.Message, "", true);
                                    Application.DoEvents();
                                }
                                Application.DoEvents();
                            }
                            // Close can throw on a faulted channel; Abort then tears the channel
                            // down without the graceful exchange.
                            try { client.Close(); } catch { client.Abort(); }


                        }
                    }
                }

                // The busy flag is cleared on the normal path here, and in the catch below on the
                // error path.
                CreateDeliveryRun = false;
                Application.DoEvents();
            }
            catch (Exception ew)
            {
                CreateDeliveryRun = false;
                MemoYaz(" MoniSapCreateDelivery catch001:" + ew.Message, "", true);
            }
            MemoYaz("MoniSapCreateDelivery bitti", "", true);
            Application.DoEvents();
            // The next pass may start six minutes after this pass started, not after it ended. A
            // pass that starts at 10:00 and takes two minutes allows the next one at 10:06. A pass
            // longer than six minutes lets the first tick after it through at once.
            dateCreateDelivery = timeMor1.AddMinutes(6);
            // The pass runs on a worker thread, so the timer is restarted on the form's own thread.
            BeginInvoke((Action)timerPrint.Start);

            // The order pull follows every pass that got past the busy flag and the time gate,
            // even when that pass ended in the catch.
            MoniSapGetOrders();
        }

        /// <summary>
        /// Pulls orders from the service for a fixed date window, sending one blank order row as
        /// EtOut. Each returned row is passed to helper.CreateDelivery on a shared connection.
        /// Errors are logged and never thrown to the caller.
        /// </summary>
        private void MoniSapGetOrders()
        {
            try
            {
                string Turl = txtkantar.clientsurl;
                string Tpass = txtkantar.clientspassword;
                string Tuser = txtkantar.clientsusername;

                // As in the delivery pass, the first five characters of the URL pick the binding.
                // A shorter URL throws and is logged by the catch at the end.
                string tmpurl = Turl.Substring(0, 5).ToLower().Trim();

                // This client is replaced in both branches below, but building it still needs the
                // ZKANTAR_WS_MAIN_BND entry in the configuration.
                ZKANTAR_WS_MAINClient client = new ZKANTAR_WS_MAINClient("ZKANTAR_WS_MAIN_BND");


                if (tmpurl == "https")
                {
                    BasicHttpsBinding basicHttpBinding = new BasicHttpsBinding();
                    basicHttpBinding.Security.Mode = BasicHttpsSecurityMode.Transport;
                    basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                    System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(Turl);

                    // With https, the code-built client uses transport security and Basic
                    // credentials against the configured URL.
                    client = new ZKANTAR_WS_MAINClient(basicHttpBinding, endpointAddress);
                }
                else
                {
                    // Plain http sends Basic credentials without transport security.
                    BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
                    basicHttpBinding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                    basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                    System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(Turl);

                    client = new ZKANTAR_WS_MAINClient(basicHttpBinding, endpointAddress);
                }




                client.ClientCredentials.UserName.UserName = Tuser;
                client.ClientCredentials.UserName.Password = Tpass;

                ZkantarFmGetOrders Inp = new ZkantarFmGetOrders();
                // The window runs from IvBastar 2024-01-01 to IvBtstar 2025-01-31, whatever the
                // current date is.
                Inp.IvBastar = "2024-01-01";
                Inp.IvBtstar = "2025-01-31";
                Inp.IvName = "";
                Inp.IvKunnr = "";

                ZkantarSGetOrders C1 = new ZkantarSGetOrders();
                C1.Kantarfisno = "";
                C1.Ddate = "";
                C1.Dtime = "";
                C1.Customer = "";
                C1.Customerno = "";
                C1.Id = "";
                C1.Kg1 = 0;
                C1.Kg2 = 0;
                C1.Netagirlik = 0;
                C1.Product = "";
                C1.Productno = "";
                C1.Trucknumber = "";
                C1.Ordernumber = "";

                Inp.EtOut = new ZkantarSGetOrders[1];
                Inp.EtOut[0] = C1;

                ZkantarFmGetOrdersResponse result = client.ZkantarFmGetOrders(Inp);

                if (result != null)
                {
                    using (SqlConnection conn = new SqlConnection(Baglan.connectionString()))
                    {
                        // A null result.EtOut makes foreach throw, and the outer catch logs it. An
                        // exception on one row is logged with its order number, and the loop goes
                        // on.
                        foreach (ZkantarSGetOrders row in result.EtOut)
                        {
                            try
                            {
                                new helper().CreateDelivery(row, conn);
                            }
                            catch (Exception ex)
                            {
                                MemoYaz("MoniSapGetOrders Ordernumber:[" + row.Ordernumber + "] catch:" + ex.Message, "", true);
                            }

                        }
                        // Errors from Close are ignored; the using block still disposes the
                        // connection.
                        try
                        {
                            conn.Close();
                        }
                        catch
                        {

                        }

                    }
                }
                try { client.Close(); } catch { client.Abort(); }
            }
            catch (Exception ex)
            {
                // Catches failures in building the client, in the service call, or in opening the
                // connection, so the caller continues after a failed pull.
                MemoYaz("MoniSapGetOrders catch:" + ex.Message, "", true);
            }

        }

        /// <summary>
        /// Same delivery pass as MoniSapCreateDelivery, logged through the one-argument
        /// MemoYaz. It writes no start or end line, does not call Start on the timer and does not
        /// run the order pull afterwards.
        /// </summary>
        private void MoniSapCreateDelivery001_old()
        {

            // The same busy flag as MoniSapCreateDelivery, so the two passes cannot run over each
            // other.
            if (CreateDeliveryRun) { return; }
            CreateDeliveryRun = true;

            DateTime timeMor1 = DateTime.Now;

            // dateCreateDelivery is the earliest start of the next pass; a gated call clears the
            // busy flag so that a later tick can pass.
            if (timeMor1 < dateCreateDelivery)
            {
                CreateDeliveryRun = false;
                MemoYaz("MoniSapCreateDelivery çalışıyor..returned");
                Application.DoEvents();
                return;
            }

            timerPrint.Enabled = false;
            // During the pass the gate sits one day in the past; the busy flag is what blocks a
            // second entry.
            dateCreateDelivery = timeMor1.AddDays(-1);

            try
            {

                string Tsql = "  SELECT \r\n                                        MAK as fisno,\r\n                                        PLK as trucknumber,\r\n                                        CONVERT(VARCHAR, TAR2, 23) as ddate,\r\n                                        SAAT2 as dtime,\r\n                                        CINS as product,\r\n                                        MUS as customer,\r\n                                        KODU1 as productno,\r\n                                        KODU2 as customerno,\r\n                                        ISNULL((select top 1 guid from dbo.QUABEREN_SozlesmeHareket WHERE sozno=ck.ACK),'') as ordernumber,\r\n                                        TART1 as kg1,\r\n                                        TART2 as kg2,\r\n                                        NET as netkg,\r\n                                        GUID as guidstr,\r\n                                        ACK as sozno\r\n                                FROM KNT_CIKIS ck\r\n                                WHERE (1=1) AND (HES=0) ORDER BY ANAH ";

                using (SqlConnection conn = new SqlConnection(Baglan.connectionString()))
                {

                    // The same HES=0 query as the main pass, mapped to monisap rows through their
                    // aliases.
                    List<monisap> mlist = conn.Query<monisap>(Tsql).ToList();

                    if (mlist != null)
                    {
                        if (mlist.Count > 0)
                        {

                            string Turl = txtkantar.clientsurl;
                            string Tpass = txtkantar.clientspassword;
                            string Tuser = txtkantar.clientsusername;

                            string tmpurl = Turl.Substring(0, 5).ToLower().Trim();
                            // The client is built from the configuration entry with the URL given
                            // as a string address, and the credentials below are set on it.
                            ZKANTAR_WS_MAINClient client = new ZKANTAR_WS_MAINClient("ZKANTAR_WS_MAIN_BND", Turl);

                            if (tmpurl == "https")
                            {
                                BasicHttpsBinding basicHttpBinding = new BasicHttpsBinding();
                                basicHttpBinding.Security.Mode = BasicHttpsSecurityMode.Transport;
                                basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                            }
                            else
                            {
                                BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
                                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
                                basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                            }

                            client.ClientCredentials.UserName.UserName = Tuser;
                            client.ClientCredentials.UserName.Password = Tpass;

                            // Rows are handled as in the main pass. Success or a handled message
                            // type sets HES=1, and any other outcome leaves the row for a later
                            // pass.
                            foreach (monisap item in mlist)
                            {
                                Application.DoEvents();

                                try
                                {
                                    MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]");

                                    ZkantarFmCreateDelivery request = new ZkantarFmCreateDelivery();

                                    var IsOrder = new ZkantarSCreateDelivery();
                                    IsOrder.Kantarfisno = item.fisno;
                                    IsOrder.Ddate = item.ddate;
                                    IsOrder.Dtime = item.dtime.Trim();
                                    IsOrder.Ordernumber = item.ordernumber;
                                    IsOrder.Customer = item.customer;
                                    IsOrder.Customerno = item.customerno;
                                    IsOrder.Productno = item.productno;
                                    IsOrder.Product = item.product;
                                    IsOrder.Trucknumber = item.trucknumber;
                                    IsOrder.Id = item.sozno;
                                    IsOrder.Kg1 = Math.Truncate(item.kg1);
                                    IsOrder.Kg2 = Math.Truncate(item.kg2);
                                    IsOrder.Netagirlik = Math.Truncate(item.netkg);
                                    request.IsOrder = IsOrder;


                                    Application.DoEvents();
                                    ZkantarFmCreateDeliveryResponse result = client.ZkantarFmCreateDelivery(request);

                                    string Hata = "0";

                                    if (string.IsNullOrEmpty(result.EvVbeln))
                                    {
                                        Hata = "0";
                                    }
                                    else
                                    {
                                        Hata = result.EvVbeln;
                                    }

                                    // Only a document number above zero after StrToDecimal counts
                                    // as a created delivery.
                                    decimal VBeln = StrToDecimal(Hata.Trim());


                                    if (VBeln > 0)
                                    {
                                        int yy = conn.Execute("UPDATE KNT_CIKIS SET HES=1, ONAYLAYAN=@onaylayan, FISREF=@fisref  WHERE GUID=@guid", new { onaylayan = VBeln.ToString(), fisref = VBeln, guid = item.guidstr });

                                        if (yy > 0) { MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  işlendi.."); }
                                    }
                                    else
                                    {
                                        bool hataX = false;
                                        // An empty message list leaves msg1 null; the inner catch
                                        // then logs the fixed message, and the row stays at HES=0.
                                        Bapiret2 msg1 = result.EtMessages.FirstOrDefault();
                                        string tmsg1 = "";
                                        try
                                        {
                                            if (msg1.Type.ToLower().Trim() == "s") hataX = true;
                                            if (msg1.Type.ToLower().Trim() == "w") hataX = true;
                                            // The dotless "ı" covers "I" lowered under Turkish
                                            // culture rules.
                                            if (msg1.Type.ToLower().Trim() == "ı") hataX = true;
                                            if (msg1.Type.ToLower().Trim() == "i") hataX = true;

                                            tmsg1 = msg1.Message;

                                        }
                                        catch
                                        {
                                            hataX = false;
                                            tmsg1 = "Hata kodu SAP boş geldi..";
                                        }

                                        if (hataX == true)
                                        {
                                            // A handled message without a number still closes the
                                            // row, with an empty ONAYLAYAN and FISREF 0.
                                            int yy = conn.Execute("UPDATE KNT_CIKIS SET HES=1, ONAYLAYAN='', FISREF=0  WHERE GUID=@guid", new { guid = item.guidstr });

                                            if (yy > 0) { MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  işlendi.."); }
                                        }
                                        else
                                        {
                                            MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  hata:" + tmsg1);
                                        }



                                    }
                                    Application.DoEvents();
                                }
                                catch (Exception emsg)
                                {
                                    Application.DoEvents();
                                    MemoYaz("Plaka:[" + item.trucknumber + "]  MAK:[" + item.fisno + "]  CatchError:" + emsg.Message);
                                    Application.DoEvents();
                                }
                                Application.DoEvents();
                            }


                        }
                    }
                }

                // The busy flag is cleared on success here, and in the catch on failure.
                CreateDeliveryRun = false;
                Application.DoEvents();
            }
            catch (Exception ew)
            {
                CreateDeliveryRun = false;
                // Logs failures in the query, the URL check or the client construction; rows
                // already updated stay updated.
                MemoYaz(" MainCatchError:" + ew.Message);
            }

            Application.DoEvents();
            // The next pass may start six minutes after this pass began, the same rule as in the
            // main pass.
            dateCreateDelivery = timeMor1.AddMinutes(6);
            // Enabled=true restarts the timer directly from this method.
            timerPrint.Enabled = true;
        }

    }
}
