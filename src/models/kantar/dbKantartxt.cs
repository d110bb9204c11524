/*
 * Holds configuration values: run codes, a workstation name, service URLs and credentials for
 * production and test, IP camera settings, image and PDF folders, disk identifiers, log folders,
 * filters and twenty special codes. It carries no Dapper table attributes. Every property is a
 * string except the two image dimensions, so any switch or number kept here arrives as text and
 * each reader must parse it.
 */
namespace KantarWinService.models.kantar
{
    public class dbKantartxt
    {
        /// <summary>
        /// Accessors are written set before get, which has no effect. Each initializer makes the
        /// value empty rather than null.
        /// </summary>
        public string runfirmaKodu1 { set; get; } = "";
        public string runfirmaKodu2 { set; get; } = "";
        public string runfirmaKodu3 { set; get; } = "";
        public string pcadi2 { set; get; } = "";
        public string runcmd { set; get; } = "";
        public string guidstr { set; get; } = "";
        public string dbasystem { set; get; } = "";
        /// <summary>
        /// Production and test URLs and passwords sit in separate properties. Nothing here chooses
        /// between them, so the caller picks which pair to use.
        /// </summary>
        public string dbaclientsurl_prod { set; get; } = "";
        public string dbaclientsurl_test { set; get; } = "";
        public string dbaclientsusername_prod { set; get; } = "";
        public string dbaclientspassword_prod { set; get; } = "";
        public string dbaclientspassword_test { set; get; } = "";
        public string dba_ipkamera1 { set; get; } = "";
        public string dba_ipkamera2 { set; get; } = "";
        public string dba_ipkamera_username { set; get; } = "";
        public string dba_ipkamera_password { set; get; } = "";
        /// <summary>
        /// dba_ipkamera_sifreli and dba_ipkamera_aktif are strings, so any on/off reading of them
        /// must compare or parse text.
        /// </summary>
        public string dba_ipkamera_sifreli { set; get; } = "";
        public string dba_ipkamera_aktif { set; get; } = "";
        public string dba_resim_konum { set; get; } = "";
        public string dba_pdf_konum { set; get; } = "";
        public string dba_kantar_no { set; get; } = "";
        public string dba_json_save { set; get; } = "";
        public string dba_log_save { set; get; } = "";
        public string dba_VergiNoGonderme { set; get; } = "";
        /// <summary>
        /// The two image dimensions are the only ints and default to 0, which a caller must handle
        /// before using them as a size.
        /// </summary>
        public int dba_resim_width { set; get; } = 0;
        public int dba_resimi_height { set; get; } = 0;
        public string wwflutter_url { set; get; } = "";
        public string jsonbaslik { set; get; } = "";
        public string diskvolumeinteger { set; get; } = "";
        public string diskmodel { set; get; } = "";
        public string diskbiosserial { set; get; } = "";
        public string companykodu { set; get; } = "";
        public string clientsurl { set; get; } = "";
        public string clientsusername { set; get; } = "";
        public string clientspassword { set; get; } = "";
        public string jsondisk { set; get; } = "";
        public string securityprotocol { set; get; } = "";
        public string logfolder { set; get; } = "";
        public string logfolderXML { set; get; } = "";
        public string firma_filtre { set; get; } = "";
        public string stok_filtre { set; get; } = "";
        public string show_balloon_tip { set; get; } = "";
        public string specialcode1 { set; get; } = "";
        public string specialcode2 { set; get; } = "";
        public string specialcode3 { set; get; } = "";
        public string specialcode4 { set; get; } = "";
        public string specialcode5 { set; get; } = "";
        public string specialcode6 { set; get; } = "";
        public string specialcode7 { set; get; } = "";
        public string specialcode8 { set; get; } = "";
        public string specialcode9 { set; get; } = "";
        public string specialcode10 { set; get; } = "";
        public string specialcode11 { set; get; } = "";
        public string specialcode12 { set; get; } = "";
        public string specialcode13 { set; get; } = "";
        public string specialcode14 { set; get; } = "";
        public string specialcode15 { set; get; } = "";
        public string specialcode16 { set; get; } = "";
        public string specialcode17 { set; get; } = "";
        public string specialcode18 { set; get; } = "";
        public string specialcode19 { set; get; } = "";
        public string specialcode20 { set; get; } = "";

        /// <summary>
        /// The constructor is empty; all defaults come from the property initializers, which run
        /// before its body.
        /// </summary>
        public dbKantartxt()
        {
        }
    }



}
