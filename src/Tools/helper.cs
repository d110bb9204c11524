/*
 * Stores and restores named SQL Server connection settings in the current user's registry and
 * builds their connection string. When no database name is known, it parses a UDL file from the
 * program folder instead. It also upserts order data into two tables through Dapper. LoadSettings
 * reads the registry key, calls FindUdlFile when the database name is blank and then calls
 * GetConnectionString; FindUdlFile locates its file through ReadExePathFromRegistry. Each delivery
 * method looks up an existing row by two keys on the caller's SqlConnection, then inserts or
 * updates it and returns the affected row count. They return 0 for skipped input and for any
 * error.
 */
using Dapper;
using KantarWinService.models;
using KantarWinService.ServiceReferenceGratis;
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Data.SqlClient;

namespace KantarWinService.Tools
{
    public class helper
    {
        /// <summary>
        /// Each named connection is a subkey beneath this path under HKEY_CURRENT_USER.
        /// </summary>
        private const string RegistryPath = @"SOFTWARE\KantarWinService";

        //------connection
        public bool SaveSettings(connection model)
        {
            try
            {
                // CreateSubKey opens the key when it already exists, so saving under an existing
                // name overwrites its values. Sifresiz is stored as the text True or False so that
                // LoadSettings can read it back with Convert.ToBoolean. Any exception, such as a
                // null value passed to SetValue, makes the method return false.
                var key = Registry.CurrentUser.CreateSubKey(RegistryPath + "\\" + model.txtBaglantiAdi);
                key.SetValue("Sifresiz", model.txtSifresiz.ToString());
                key.SetValue("SunucuAdi", model.txtSunucuAdi);
                key.SetValue("UserName", model.txtUserName);
                key.SetValue("Password", model.txtPassword);
                key.SetValue("VeritabaniAdi", model.txtVeritabaniAdi);
                key.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public connection LoadSettings(string txtBaglantiAdi)
        {
            var model = new connection();
            model.txtBaglantiAdi = txtBaglantiAdi;
            // When the subkey is missing, the model keeps the defaults of a new connection apart
            // from its name. Each of the five values must exist under the key: GetValue returns
            // null for a missing name, and the ToString call then throws out of this method.
            var key = Registry.CurrentUser.OpenSubKey(RegistryPath + "\\" + model.txtBaglantiAdi);
            if (key != null)
            {
                model.txtSifresiz = Convert.ToBoolean(key.GetValue("Sifresiz").ToString());
                model.txtSunucuAdi = key.GetValue("SunucuAdi").ToString();
                model.txtUserName = key.GetValue("UserName").ToString();
                model.txtPassword = key.GetValue("Password").ToString();
                model.txtVeritabaniAdi = key.GetValue("VeritabaniAdi").ToString();
                key.Close();
            }
            // A blank database name, whether saved that way or never saved, sends the model
            // through FindUdlFile, which only fills it for the two known connection names.
            if (model.txtVeritabaniAdi.Trim() == "")
                model = FindUdlFile(model);

            model.connectionString = GetConnectionString(model);
            return model;
        }
        public connection FindUdlFile(connection model)
        {
            // The folder comes from the kantarprg value. When that value is absent, the path is
            // empty and the file name below becomes a root-relative path.
            string exepath = ReadExePathFromRegistry("kantarprg");
            try
            {
                // Only the name KantarBaglan reads BAGLAN.UDL, and only while the database name is
                // still blank.
                if (model.txtVeritabaniAdi.Trim() == "" && model.txtBaglantiAdi.Trim() == "KantarBaglan")
                {
                    string udlPath = exepath + "\\BAGLAN.UDL";
                    string[] lines = File.ReadAllLines(udlPath);
                    string provider_line = "";
                    foreach (var line in lines)
                    {
                        // The last line whose first two characters are pr, such as a Provider=
                        // line, wins. A line shorter than two characters makes Substring throw,
                        // and the empty catch then returns the model without changes from this
                        // file.
                        if (line.Substring(0, 2).ToLower().Trim() == "pr")
                            provider_line = line.Trim();
                    }
                    if (provider_line.Length > 0)
                    {
                        // Each part between semicolons is split at = and matched on its lowercased
                        // key. For example, Initial Catalog=KANTAR;Data Source=SRV sets the
                        // database to KANTAR and the server to SRV. Keys are not trimmed, and a
                        // value containing = keeps only its text up to the next =.
                        var provider_lines = provider_line.Split(';');
                        foreach (var provider_item in provider_lines)
                        {
                            var provider_item_parts = provider_item.Split('=');
                            if (provider_item_parts[0].ToLower() == "data source") model.txtSunucuAdi = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower() == "server") model.txtSunucuAdi = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower().Replace("ı", "i") == "initial catalog") model.txtVeritabaniAdi = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower() == "password") model.txtPassword = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower().Replace("ı", "i") == "user id") model.txtUserName = provider_item_parts[1].Trim();
                        }
                        // When neither the file nor the earlier settings supplied a user or
                        // password, the connection switches to integrated security.
                        if (model.txtUserName.Trim() == "" && model.txtPassword.Trim() == "")
                            model.txtSifresiz = true;
                    }
                }
                // Same parsing as above, applied to EKBAGLAN.UDL for the name KantarEkBaglan. Any
                // other name passes through both blocks unchanged.
                if (model.txtVeritabaniAdi.Trim() == "" && model.txtBaglantiAdi.Trim() == "KantarEkBaglan")
                {
                    string udlPath = exepath + "\\EKBAGLAN.UDL";
                    string[] lines = File.ReadAllLines(udlPath);
                    string provider_line = "";
                    foreach (var line in lines)
                    {
                        if (line.Substring(0, 2).ToLower().Trim() == "pr")
                            provider_line = line.Trim();
                    }
                    if (provider_line.Length > 0)
                    {
                        var provider_lines = provider_line.Split(';');
                        foreach (var provider_item in provider_lines)
                        {
                            var provider_item_parts = provider_item.Split('=');
                            if (provider_item_parts[0].ToLower() == "data source") model.txtSunucuAdi = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower() == "server") model.txtSunucuAdi = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower().Replace("ı", "i") == "initial catalog") model.txtVeritabaniAdi = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower() == "password") model.txtPassword = provider_item_parts[1].Trim();
                            if (provider_item_parts[0].ToLower().Replace("ı", "i") == "user id") model.txtUserName = provider_item_parts[1].Trim();
                        }
                        if (model.txtUserName.Trim() == "" && model.txtPassword.Trim() == "")
                            model.txtSifresiz = true;
                    }
                }
            }
            catch
            {
            }
            return model;
        }
        /// <summary>
        /// With Sifresiz false, the string carries SQL login credentials; otherwise it uses
        /// Integrated Security. Both forms enable MultipleActiveResultSets. Example: server SRV,
        /// database KANTAR and Sifresiz true give Data Source=SRV;Initial Catalog=KANTAR;Integrated
        /// Security=True;MultipleActiveResultSets=true. Values are concatenated as they are.
        /// </summary>
        public string GetConnectionString(connection model)
        {
            if (!model.txtSifresiz)
                return "Data Source=" + model.txtSunucuAdi + ";Initial Catalog=" + model.txtVeritabaniAdi + ";Persist Security Info=True;User ID=" + model.txtUserName + ";Password=" + model.txtPassword + ";MultipleActiveResultSets=true";
            else
                return "Data Source=" + model.txtSunucuAdi + ";Initial Catalog=" + model.txtVeritabaniAdi + ";Integrated Security=True;MultipleActiveResultSets=true";
        }
         
        public string ReadExePathFromRegistry(string tagname)
        {
            string exePath = string.Empty;
            try
            {
                // Registry names ignore case, so this is the same key as RegistryPath. A missing
                // key or value, or any read error, returns an empty string.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\KantarWinService"))
                {
                    if (key != null && key.GetValue(tagname) != null)
                    {
                        exePath = key.GetValue(tagname).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return exePath;
        }
        public int CreateDeliveryKNT_GIRIS(ZkantarSGetOrders model, SqlConnection cnn)
        {
            // A row needs both an Id, stored in ACK, and a plate. If either is blank, the method
            // returns 0 without touching the database.
            if (model.Id.Trim() == "" || model.Trucknumber.Trim() == "")
            {
                return 0;
            }
            else
            {
                try
                {
                    //ExecuteNonQuery()  “etkilenen satır sayısı” döndürür.
                    //ExecuteScalar()     İlk satırın ilk sütunundaki değeri döndüür 
                    string sql = "";
                    // The existing row is found by trimmed plate and order number. FirstOrDefault
                    // gives 0 when none matches, which selects the insert branch.
                    int anah = cnn.Query<int>("SELECT TOP 1 ANAH  FROM KNT_GIRIS WHERE  (PLK=@PLK) AND (RUT=@RUT) ", new { PLK = model.Trucknumber.Trim(), RUT = model.Ordernumber.Trim() }).FirstOrDefault();
                    if (anah < 1)
                    {
                        sql = "insert into KNT_GIRIS (MAK, PLK, TARIH1, SAAT1, CINS, MUS, KODU, KODU1, KODU2, GEL, GIT, RUT, KASA, TART1,  TART3, TART4, NET2, HES, PLKDORSE, REFOK, PCADI, DURUM, UCRET, KULLANICIREF, ACK1,ACK2,ACK3,ACK4,ACK5,EKARAC, STKREF, FIRREF,ORAN, PCIP, KODU3, KODU4, KODU5, KODU6, KODU7, DEPOTRH,DEPOACK,ONAYLAYAN,ONAYTRH,DEPOKISI,ONAYACK, PERON_GIRISTRH,PERON_CIKISTRH,KG1MESAJ,ACK6,ACK7,ACK8,ACK9,ACK10,ACK11,ACK12,ACK13,ACK14,ACK15,ACK16,ACK17,ACK18,ACK19,ACK20, ACK ) " +
                        " VALUES (@MAK, @PLK, @TARIH1, @SAAT1, @CINS, @MUS, @KODU, @KODU1, @KODU2, @GEL, @GIT, @RUT, @KASA, @TART1,  @TART3, @TART4, @NET2, @HES, @PLKDORSE, @REFOK, @PCADI, @DURUM, @UCRET, @KULLANICIREF, @ACK1, @ACK2, @ACK3, @ACK4, @ACK5, @EKARAC, @STKREF, @FIRREF, @ORAN,  @PCIP, @KODU3, @KODU4, @KODU5, @KODU6, @KODU7,  @DEPOTRH, @DEPOACK, @ONAYLAYAN, @ONAYTRH, @DEPOKISI, @ONAYACK, @PERON_GIRISTRH, @PERON_CIKISTRH, @KG1MESAJ, @ACK6,@ACK7,@ACK8,@ACK9,@ACK10,@ACK11,@ACK12,@ACK13,@ACK14,@ACK15,@ACK16,@ACK17,@ACK18,@ACK19,@ACK20, @ACK); SELECT @@IDENTITY as ID ";
                    }
                    else
                    {
                        // The update rewrites the order fields and dates and leaves MAK and the
                        // columns it does not name as they were.
                        sql = $@"UPDATE KNT_GIRIS SET PLK=@PLK, CINS=@CINS, MUS=@MUS, KODU1=@KODU1, KODU2=@KODU2, GEL=@GEL, GIT=@GIT, RUT=@RUT, KASA=@KASA, 
                          TART3=@TART3, TART4=@TART4, NET2=@NET2 , ACK=@ACK, TARIH1=@TARIH1, SAAT1=@SAAT1
                        WHERE ANAH={anah.ToString()};  SELECT {anah.ToString()} as ID  ";
                    }
                    // One parameter object serves both statements. Values such as -1 for TART1,
                    // HES and EKARAC and the PCADI text reach the table only on insert, since the
                    // update does not name those columns.
                    var sqlParameters = new
                    {
                        MAK = "", //makbuz kayıtlara özel set edilecek
                        PLK = model.Trucknumber, //plaka
                        TARIH1 = DateTime.Today,
                        SAAT1 = DateTime.Now.ToString("HH:mm:ss"),
                        CINS = model.Product,
                        MUS = model.Customer,
                        KODU = "",
                        KODU1 = model.Productno,
                        KODU2 = model.Customerno,
                        GEL = model.Ddate, // order giris tarihi
                        GIT = model.Dtime, // order giris tarihi
                        RUT = model.Ordernumber, //order id
                        KASA = model.Kantarfisno,
                        TART1 = -1,
                        TART3 = model.Kg1,
                        TART4 = model.Kg2,
                        NET2 = model.Netagirlik,
                        HES = -1,
                        PLKDORSE = "",
                        REFOK = 0,
                        PCADI = "QUABEREN-WEBSERVICE",
                        DURUM = "00",
                        UCRET = 0,
                        KULLANICIREF = 0,
                        ACK1 = "",
                        ACK2 = "",
                        ACK3 = "",
                        ACK4 = "",
                        ACK5 = "",
                        EKARAC = -1,
                        STKREF = 0,
                        FIRREF = 0,
                        ORAN = 0,
                        PCIP = "",
                        KODU3 = "",
                        KODU4 = "",
                        KODU5 = "",
                        KODU6 = "",
                        KODU7 = "",
                        DEPOTRH = DateTime.Now,
                        DEPOACK = "",
                        ONAYLAYAN = "",
                        ONAYTRH = DateTime.Now,
                        DEPOKISI = "",
                        ONAYACK = "",
                        PERON_GIRISTRH = DateTime.Now,
                        PERON_CIKISTRH = DateTime.Now,
                        KG1MESAJ = "",
                        ACK = model.Id.Trim(),
                        ACK6 = "",
                        ACK7 = "",
                        ACK8 = "",
                        ACK9 = "",
                        ACK10 = "",
                        ACK11 = "",
                        ACK12 = "",
                        ACK13 = "",
                        ACK14 = "",
                        ACK15 = "",
                        ACK16 = "",
                        ACK17 = "",
                        ACK18 = "",
                        ACK19 = "",
                        ACK20 = ""
                    };
                    // Execute returns the affected row count, so the trailing SELECT of an ID is
                    // not read. A single-row insert gives 1.
                    int affectedRows = cnn.Execute(sql, sqlParameters);
                    if (affectedRows < 1)
                    {
                        return 0;
                    }
                    else
                    {

                        // Every row whose MAK is still empty, not only the one just written, gets
                        // MAK set to the negative of its ANAH; a row inserted with ANAH 57 ends
                        // with MAK -57. Rows that already have a MAK are left as they are.
                        cnn.Execute("UPDATE KNT_GIRIS SET MAK= (-1 * ANAH)  WHERE MAK='' ");
                        return affectedRows;
                    }
                }
                catch (Exception ex)
                {
                    // A database error also returns 0, the same value as skipped input.
                    return 0;
                }
            }
        }
        /// <summary>
        /// Same lookup-then-insert-or-update flow as CreateDeliveryKNT_GIRIS, but for
        /// QUABEREN_SozlesmeHareket. It requires Id and Ordernumber instead of a plate and has no
        /// MAK follow-up.
        /// </summary>
        public int CreateDelivery(ZkantarSGetOrders model, SqlConnection cnn)
        {
            if (model.Id.Trim() == "" || model.Ordernumber.Trim() == "")
            {
                return 0;
            }
            else
            {
                try
                {
                    //ExecuteNonQuery()  “etkilenen satır sayısı” döndürür.
                    //ExecuteScalar()     İlk satırın ilk sütunundaki değeri döndüür 
                    string sql = "";
                    // Matched by sozno equal to the trimmed Id and guid equal to the trimmed
                    // Ordernumber. No match gives 0 and leads to an insert.
                    int ce_Id = cnn.Query<int>("SELECT TOP 1 id  FROM QUABEREN_SozlesmeHareket WHERE  (sozno=@sozno) AND (guid=@guid) ", new { sozno = model.Id.Trim(), guid = model.Ordernumber.Trim() }).FirstOrDefault();
                    if (ce_Id < 1)
                    {
                        sql = "insert into QUABEREN_SozlesmeHareket (id_sozlesme,sozno,tarih,cikis_anah,plaka,makbuz,mus,cins,muskod,cinskod,musref," +
                               "cinsref,netkg,netton,diskg,ucret,tutar,kdv,toplam,guid,durum)  " +
                           " VALUES (@id_sozlesme,@sozno,@tarih,@cikis_anah,@plaka,@makbuz,@mus,@cins,@muskod,@cinskod,@musref,@cinsref,@netkg," +
                                "@netton,@diskg,@ucret,@tutar,@kdv,@toplam,@guid,@durum); SELECT @@IDENTITY as ID ";
                    }
                    else
                    {
                        sql = $@"UPDATE QUABEREN_SozlesmeHareket SET id_sozlesme=@id_sozlesme,sozno=@sozno,tarih=@tarih,cikis_anah=@cikis_anah,plaka=@plaka,
                                makbuz=@makbuz,mus=@mus,cins=@cins,muskod=@muskod,cinskod=@cinskod,musref=@musref,cinsref=@cinsref,netkg=@netkg,netton=@netton,diskg=@diskg,
                                ucret=@ucret,tutar=@tutar,kdv=@kdv,toplam=@toplam,guid=@guid,durum=@durum 
                            WHERE id={ce_Id.ToString()};  SELECT {ce_Id.ToString()} as ID  ";
                    }
                    // Unlike the other table, the update here rewrites every listed column. Kg1
                    // goes to diskg and Kg2 to ucret, while id_sozlesme, cikis_anah, the reference
                    // fields and the money totals are written as 0.
                    var sqlParameters = new
                    {
                        id_sozlesme = 0,
                        sozno = model.Id,
                        tarih = DateTime.Today,
                        cikis_anah = 0,
                        plaka = model.Trucknumber, //plaka
                        makbuz = model.Kantarfisno,
                        mus = model.Customer,
                        cins = model.Product,
                        muskod = model.Customerno,
                        cinskod = model.Productno,
                        musref = 0,
                        cinsref = 0,
                        netkg = model.Netagirlik,
                        netton = 0,
                        diskg = model.Kg1,
                        ucret = model.Kg2,
                        tutar = 0,
                        kdv = 0,
                        toplam = 0,
                        guid = model.Ordernumber,
                        durum = 0
                    };
                    // The count comes from Execute as above. A statement that changes no row
                    // returns 0, as does any exception.
                    int affectedRows = cnn.Execute(sql, sqlParameters);
                    if (affectedRows < 1)
                    {
                        return 0;
                    }
                    else
                    {
                        return affectedRows;
                    }
                }
                catch (Exception ex)
                {
                    return 0;
                }
            }
        }
    }
    
}
