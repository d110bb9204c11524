/*
 * Maps the KNT_BASF table through Dapper.Contrib. A record holds code, name and authority text, a
 * block of decimal counters, a set of boolean switches, and integer links named for modules, firms
 * and roles. Only anah carries [Key], so inserts skip it and updates locate the row by it. The
 * constructor gives every column a non-null value, so a fresh object inserts empty strings, zeros
 * and false instead of nulls.
 */
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_BASF")]
    public class KNT_BASF
    {
        [Key]
        public int anah { get; set; }

        public string kodu { get; set; }

        public string adi { get; set; }

        public string yetki { get; set; }

        public decimal basmak { get; set; }

        public decimal bitmak { get; set; }

        public decimal gir { get; set; }

        public decimal cik { get; set; }

        public decimal sab { get; set; }

        public decimal girsil { get; set; }

        public decimal girdeg { get; set; }

        public decimal ciksil { get; set; }

        public decimal cikdeg { get; set; }

        public decimal sabsil { get; set; }

        public decimal sabdeg { get; set; }

        public decimal toplam { get; set; }

        public decimal devir { get; set; }

        public decimal devreden { get; set; }

        public decimal gerial { get; set; }

        /// <summary>
        /// The bool columns from silmeyap through plakdeg, plus deleted and perondurum, all default
        /// to false, so every one of them starts switched off until a caller sets it.
        /// </summary>
        public bool silmeyap { get; set; }

        public bool degisyap { get; set; }

        public bool raporyap { get; set; }

        public bool gosdosya { get; set; }

        public bool goskontrol { get; set; }

        public bool gosayar { get; set; }

        public bool gosveri { get; set; }

        public bool gosmakbuz { get; set; }

        public bool plakdeg { get; set; }

        public bool deleted { get; set; }

        public string adisoyad { get; set; }

        public bool perondurum { get; set; }

        public string sicilno { get; set; }

        /// <summary>
        /// web and bakanlik are shorts, not bools, so they can hold codes beyond 0 and 1; both
        /// start at 0.
        /// </summary>
        public short web { get; set; }

        public short bakanlik { get; set; }

        public int peron_modul { get; set; }

        public int peron_yetki { get; set; }

        public int butce_firma { get; set; }

        public int firmakodu { get; set; }

        public int userfirma { get; set; }

        public int userroll { get; set; }

        /// <summary>
        /// anah is set to 0 here; with Dapper.Contrib the database supplies the real key value on
        /// insert.
        /// </summary>
        public KNT_BASF()
        {
            kodu = "";
            adi = "";
            yetki = "";
            basmak = 0;
            bitmak = 0;
            gir = 0;
            cik = 0;
            sab = 0;
            girsil = 0;
            girdeg = 0;
            ciksil = 0;
            cikdeg = 0;
            sabsil = 0;
            sabdeg = 0;
            toplam = 0;
            devir = 0;
            devreden = 0;
            gerial = 0;
            silmeyap = false;
            degisyap = false;
            raporyap = false;
            gosdosya = false;
            goskontrol = false;
            gosayar = false;
            gosveri = false;
            gosmakbuz = false;
            plakdeg = false;
            anah = 0;
            deleted = false;
            adisoyad = "";
            perondurum = false;
            sicilno = "";
            web = 0;
            bakanlik = 0;
            peron_modul = 0;
            peron_yetki = 0;
            butce_firma = 0;
            firmakodu = 0;
            userfirma = 0;
            userroll = 0;
        }
    }
}
