/*
 * Maps the wide KNT_CIKIS table through Dapper.Contrib. A row carries plate and trailer plate, two
 * date-and-time pairs, weights, prices and tax totals, free-text note columns, code columns, order
 * and invoice references, and workstation names and addresses. The decimal anah is the key, so
 * inserts leave it to the database and updates find the row by it. Three [Computed] members never
 * reach insert or update statements. The constructor fills every writable column, giving strings
 * an empty value, numbers zero and dates midnight of the current day.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_CIKIS")]
    public class KNT_CIKIS
    {
        /// <summary>
        /// Unlike the int keys of most sibling models, this key is a decimal, so code that reads it
        /// into an int must convert it explicitly.
        /// </summary>
        [Key]
        public decimal anah { get; set; }
        public string mak { get; set; }
        public string plk { get; set; }
        /// <summary>
        /// Dates and times are split: tar1 pairs with the string saat1, and tar2 pairs with saat2.
        /// A default-built object has both dates at midnight and both times empty, so a row saved
        /// without filling them shows today's date with no time.
        /// </summary>
        public DateTime tar1 { get; set; }
        public string saat1 { get; set; }
        public DateTime tar2 { get; set; }
        public string saat2 { get; set; }
        public string CINS { get; set; }
        public string mus { get; set; }
        public string ack { get; set; }
        public string gel { get; set; }
        public string gIt { get; set; }
        public string kodu { get; set; }
        public string rut { get; set; }
        public string kasa { get; set; }
        /// <summary>
        /// Weight and money columns mix types. tart1 through ucret and tart3 through net2 are
        /// decimal, while most later amounts such as kdv and toplamtutar are float, which cannot
        /// hold values like 0.1 exactly. Arithmetic across the two groups needs an explicit cast.
        /// </summary>
        public decimal tart1 { get; set; }
        public decimal tart2 { get; set; }
        public decimal net { get; set; }
        public decimal ucret { get; set; }
        public string KULLANICIREF { get; set; }
        public decimal GIRANAH { get; set; }
        public string turu { get; set; }
        public string GIRREF { get; set; }
        public short hes { get; set; }
        public string ack1 { get; set; }
        public string ack2 { get; set; }
        public string ack3 { get; set; }
        public string ack4 { get; set; }
        public string ack5 { get; set; }
        public decimal tart3 { get; set; }
        public decimal tart4 { get; set; }
        public decimal net2 { get; set; }
        public float ekarac { get; set; }
        public int stkref { get; set; }
        public int FIRREF { get; set; }
        public float oran { get; set; }
        public DateTime trh1 { get; set; }
        public DateTime trh2 { get; set; }
        public float FIRESIZTOP { get; set; }
        public float FIRETOP { get; set; }
        public float kdv { get; set; }
        public float kdvtop { get; set; }
        public float toplamtutar { get; set; }
        public float BRFIAT { get; set; }
        public float DIS1 { get; set; }
        public string plkdorse { get; set; }
        public float verm_oran { get; set; }
        public DateTime verm_trh { get; set; }
        public float verm_kaps { get; set; }
        public string verm_saat { get; set; }
        public int verm_dk { get; set; }
        /// <summary>
        /// refok is a byte, so it only holds 0 to 255; it starts at 0.
        /// </summary>
        public byte refok { get; set; }
        public string PCADI1 { get; set; }
        public string PCADI2 { get; set; }
        public string PCIP1 { get; set; }
        public string PCIP2 { get; set; }
        public float KASAADETINUM { get; set; }
        public float basar { get; set; }
        public float ISTIHAP { get; set; }
        public string kodu1 { get; set; }
        public string kodu2 { get; set; }
        public string kodu3 { get; set; }
        public string kodu4 { get; set; }
        public string kodu5 { get; set; }
        public string kodu6 { get; set; }
        public string kodu7 { get; set; }
        public string ack6 { get; set; }
        public string ack7 { get; set; }
        public DateTime vadetrh1 { get; set; }
        public float ALIS { get; set; }
        public float SATIS { get; set; }
        public float nakbedel { get; set; }
        public DateTime vadetrh2 { get; set; }
        /// <summary>
        /// durum here is an int, wider than the short durum columns on the UDHB models, and it
        /// starts at 0.
        /// </summary>
        public int durum { get; set; }
        public float FIILKG { get; set; }
        public float FIILKGNET { get; set; }
        public DateTime depotrh { get; set; }
        public string depoack { get; set; }
        public string onaylayan { get; set; }
        public DateTime onaytrh { get; set; }
        public string DEPOKISI { get; set; }
        public string onayack { get; set; }
        public float naktut { get; set; }
        public float nakkdv { get; set; }
        public float naktop { get; set; }
        /// <summary>
        /// These reference columns use mixed-case names such as sIparIsref. Dapper matches columns
        /// to properties without regard to case, so their casing need not match the table's.
        /// </summary>
        public int sIparIsref { get; set; }
        public int sIparIslIneref { get; set; }
        public int fIsref { get; set; }
        public int logIcalref { get; set; }
        public int fIslIneref { get; set; }
        public DateTime peron_gIrIstrh { get; set; }
        public DateTime peron_cIkIstrh { get; set; }
        public string kg1mesaj { get; set; }
        public string kg2mesaj { get; set; }
        public string ack8 { get; set; }
        public string ack9 { get; set; }
        public int makbuzyazadet { get; set; }
        public string ack10 { get; set; }
        public string ack11 { get; set; }
        public string ack12 { get; set; }
        public string ack13 { get; set; }
        public string ack14 { get; set; }
        public string ack15 { get; set; }
        public string ccode1 { get; set; }
        public string ccode2 { get; set; }
        public string ccode3 { get; set; }
        public string ccode4 { get; set; }
        public string ccode5 { get; set; }
        /// <summary>
        /// guId is a string, not a Guid, and starts empty, so a row saved without setting it stores
        /// an empty string.
        /// </summary>
        public string guId { get; set; }
        public string eIrsalIye_no { get; set; }
        public string ack16 { get; set; }
        public string ack17 { get; set; }
        public string ack18 { get; set; }
        public string ack19 { get; set; }
        public string ack20 { get; set; }
        public int parent_Id { get; set; }
        /// <summary>
        /// [Computed] keeps adisoyad out of inserts and updates, so assigning it never changes the
        /// table; the constructor leaves it null.
        /// </summary>
        [Computed]
        public string adisoyad { get; set; }
        /// <summary>
        /// sIcIlno is kept out of writes the same way and also starts null.
        /// </summary>
        [Computed]
        public string sIcIlno { get; set; }
        /// <summary>
        /// lIman_Id has only a getter and the constructor never assigns it, so C# code using this
        /// class cannot set it, and it reads 0 after construction; [Computed] also keeps it out of
        /// writes.
        /// </summary>
        [Computed]
        public decimal lIman_Id
        {
            get;
        }

        /// <summary>
        /// Assigns every writable column so that no string reaches the database as null. For
        /// example, an object built at 14:35 gets tar1, tar2, trh1, trh2 and the other dates all at
        /// 00:00 of that day.
        /// </summary>
        public KNT_CIKIS()
        {
            anah = 0;
            mak = "";
            plk = "";
            tar1 = DateTime.Today;
            saat1 = "";
            tar2 = DateTime.Today;
            saat2 = "";
            CINS = "";
            mus = "";
            ack = "";
            gel = "";
            gIt = "";
            kodu = "";
            rut = "";
            kasa = "";
            tart1 = 0;
            tart2 = 0;
            net = 0;
            ucret = 0;
            KULLANICIREF = "";
            GIRANAH = 0;
            turu = "";
            GIRREF = "";
            hes = 0;
            ack1 = "";
            ack2 = "";
            ack3 = "";
            ack4 = "";
            ack5 = "";
            tart3 = 0;
            tart4 = 0;
            net2 = 0;
            ekarac = 0;
            stkref = 0;
            FIRREF = 0;
            oran = 0;
            trh1 = DateTime.Today;
            trh2 = DateTime.Today;
            FIRESIZTOP = 0;
            FIRETOP = 0;
            kdv = 0;
            kdvtop = 0;
            toplamtutar = 0;
            BRFIAT = 0;
            DIS1 = 0;
            plkdorse = "";
            verm_oran = 0;
            verm_trh = DateTime.Today;
            verm_kaps = 0;
            verm_saat = "";
            verm_dk = 0;
            refok = 0;
            PCADI1 = "";
            PCADI2 = "";
            PCIP1 = "";
            PCIP2 = "";
            KASAADETINUM = 0;
            basar = 0;
            ISTIHAP = 0;
            kodu1 = "";
            kodu2 = "";
            kodu3 = "";
            kodu4 = "";
            kodu5 = "";
            kodu6 = "";
            kodu7 = "";
            ack6 = "";
            ack7 = "";
            vadetrh1 = DateTime.Today;
            ALIS = 0;
            SATIS = 0;
            nakbedel = 0;
            vadetrh2 = DateTime.Today;
            durum = 0;
            FIILKG = 0;
            FIILKGNET = 0;
            depotrh = DateTime.Today;
            depoack = "";
            onaylayan = "";
            onaytrh = DateTime.Today;
            DEPOKISI = "";
            onayack = "";
            naktut = 0;
            nakkdv = 0;
            naktop = 0;
            sIparIsref = 0;
            sIparIslIneref = 0;
            fIsref = 0;
            logIcalref = 0;
            fIslIneref = 0;
            peron_gIrIstrh = DateTime.Today;
            peron_cIkIstrh = DateTime.Today;
            kg1mesaj = "";
            kg2mesaj = "";
            ack8 = "";
            ack9 = "";
            makbuzyazadet = 0;
            ack10 = "";
            ack11 = "";
            ack12 = "";
            ack13 = "";
            ack14 = "";
            ack15 = "";
            ccode1 = "";
            ccode2 = "";
            ccode3 = "";
            ccode4 = "";
            ccode5 = "";
            guId = "";
            eIrsalIye_no = "";
            ack16 = "";
            ack17 = "";
            ack18 = "";
            ack19 = "";
            ack20 = "";
            parent_Id = 0;
        }
    }
}
