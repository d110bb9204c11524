/*
 * Describes one row of the tbl_irsaliye_detay table for Dapper.Contrib: each public property is a
 * column in the INSERT and UPDATE it builds, and ref_no is the key. The class only stores values.
 * No property reads or updates another, so the caller must fill in amounts, taxes and converted
 * figures consistently. Defaults are set when an instance is constructed: strings start empty,
 * numbers at zero and dates at that day. A few fields (para_birimi, doviz_kuru, top1_perakende,
 * depo_kodu) start at non-zero values, and those are written unless overwritten.
 */
namespace KantarWinService.models.akilli
{
    using Dapper.Contrib.Extensions;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Dapper.Contrib uses this table name as given instead of deriving one from the class name.
    /// </summary>
    [Table("tbl_irsaliye_detay")]
    public class tbl_irsaliye_detay
    {
        /// <summary>
        /// Dapper.Contrib leaves a [Key] property out of the INSERT column list and matches rows on
        /// it for Update and Delete, so the 0 default is what an instance holds before it has been
        /// inserted.
        /// </summary>
        [Key]
        public long ref_no { get; set; } = 0;
        /// <summary>
        /// A plain long with no attribute, so unlike ref_no it is inserted as an ordinary column,
        /// and as 0 if unset.
        /// </summary>
        public long refer_no { get; set; } = 0;
        /// <summary>
        /// DateTime.Today is read once per instance at construction and gives midnight local time
        /// of that day, so an object built before midnight and saved after it keeps the earlier
        /// date.
        /// </summary>
        public DateTime belge_tarihi { get; set; } = DateTime.Today;
        public string cari_kodu { get; set; } = "";
        public string cari_ad_unvan { get; set; } = "";
        public string cari_grubu { get; set; } = "";
        public string belge_no { get; set; } = "";
        public string mlz_grubu { get; set; } = "";
        public string mlz_kodu { get; set; } = "";
        public string mlz_tanim { get; set; } = "";
        public string birim { get; set; } = "";
        /// <summary>
        /// Prices and quantities here are float, which keeps about seven significant digits:
        /// 1234567.8 is stored as 1234567.75. Combining them with the decimal amounts needs an
        /// explicit cast, such as (decimal)miktar * birim_tl, because C# has no implicit conversion
        /// between float and decimal.
        /// </summary>
        public float birim_fiyat { get; set; } = 0;
        public float miktar { get; set; } = 0;

        /// <summary>
        /// Hides the backing field in the debugger so only the tutar property shows. The explicit
        /// field behaves like an auto-property and starts at zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _tutar = default(decimal);
        /// <summary>
        /// Not computed from miktar and birim_fiyat; it holds whatever value was last assigned.
        /// </summary>
        public decimal tutar
        {
            get
            {
                return _tutar;
            }
            set
            {
                _tutar = value;
            }
        }
        /// <summary>
        /// kdv_orani is float while kdv_tutar is decimal, so going from rate to amount crosses the
        /// float/decimal boundary.
        /// </summary>
        public float kdv_orani { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kdvli_tutar = default(decimal);
        public decimal kdvli_tutar
        {
            get
            {
                return _kdvli_tutar;
            }
            set
            {
                _kdvli_tutar = value;
            }
        }
        /// <summary>
        /// Starts as TL with doviz_kuru at 1, so a line left at the defaults carries a rate of one.
        /// Any other currency needs both fields set together.
        /// </summary>
        public string para_birimi { get; set; } = "TL";
        public decimal doviz_kuru { get; set; } = decimal.One;
        /// <summary>
        /// Short columns such as this accept -32768 to 32767. An int must be cast to fit, and in an
        /// unchecked context (short)40000 wraps to -25536.
        /// </summary>
        public short belge_durumu { get; set; } = 0;
        public float atanan_miktar { get; set; } = 0;
        public short barkod_tipi { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _birim_tl = default(decimal);
        /// <summary>
        /// birim_tl and tutar_tl are stored apart from the unit price and amount, and neither is
        /// recalculated when doviz_kuru changes.
        /// </summary>
        public decimal birim_tl
        {
            get
            {
                return _birim_tl;
            }
            set
            {
                _birim_tl = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _tutar_tl = default(decimal);
        public decimal tutar_tl
        {
            get
            {
                return _tutar_tl;
            }
            set
            {
                _tutar_tl = value;
            }
        }
        public string satis_temsilcisi { get; set; } = "";
        public int islem_tipi { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _maliyet_tutar = default(decimal);
        public decimal maliyet_tutar
        {
            get
            {
                return _maliyet_tutar;
            }
            set
            {
                _maliyet_tutar = value;
            }
        }
        /// <summary>
        /// The five discount levels each pair a float percentage with a decimal amount (isk_yuzde
        /// with isk_tutar, up to isk5). The pairs are independent, and none feeds net_tutar.
        /// </summary>
        public float isk_yuzde { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _isk_tutar = default(decimal);
        public decimal isk_tutar
        {
            get
            {
                return _isk_tutar;
            }
            set
            {
                _isk_tutar = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _net_tutar = default(decimal);
        public decimal net_tutar
        {
            get
            {
                return _net_tutar;
            }
            set
            {
                _net_tutar = value;
            }
        }
        public string barkod { get; set; } = "";
        public float isklu_birim_fiyat { get; set; } = 0;
        public float kdvli_birim_fiyat { get; set; } = 0;
        public float isklu_kdvli_birim_fiyat { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kdvli_net_tutar = default(decimal);
        public decimal kdvli_net_tutar
        {
            get
            {
                return _kdvli_net_tutar;
            }
            set
            {
                _kdvli_net_tutar = value;
            }
        }
        /// <summary>
        /// Defaults to 1, not 0, so a row inserted without setting it stores 1.
        /// </summary>
        public int top1_perakende { get; set; } = 1;
        /// <summary>
        /// Defaults to 3, so an insert that never sets depo_kodu writes 3.
        /// </summary>
        public int depo_kodu { get; set; } = 3;
        public string yedek_kod1 { get; set; } = "";
        public float boy { get; set; } = 0;
        public float renk { get; set; } = 0;
        public float destek_primi { get; set; } = 0;
        public string mlz_mam_isc { get; set; } = "";
        public string garantili { get; set; } = "";
        public string personel { get; set; } = "";
        public short detay_islem_kodu { get; set; } = 0;
        public short stok_dusuldu { get; set; } = 0;
        public string beden { get; set; } = "";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kdv_tutar = default(decimal);
        public decimal kdv_tutar
        {
            get
            {
                return _kdv_tutar;
            }
            set
            {
                _kdv_tutar = value;
            }
        }
        public float isk2_yuzde { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _isk2_tutar = default(decimal);
        public decimal isk2_tutar
        {
            get
            {
                return _isk2_tutar;
            }
            set
            {
                _isk2_tutar = value;
            }
        }
        public float isk3_yuzde { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _isk3_tutar = default(decimal);
        public decimal isk3_tutar
        {
            get
            {
                return _isk3_tutar;
            }
            set
            {
                _isk3_tutar = value;
            }
        }
        public string detay_aciklama { get; set; } = "";
        public float amb_miktar { get; set; } = 0;
        public string amb_tanim { get; set; } = "";
        public float amb_ic_miktar { get; set; } = 0;
        public string amb_ic_tanim { get; set; } = "";
        public float amb_ic_carpan { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _amb_maliyet = default(decimal);
        public decimal amb_maliyet
        {
            get
            {
                return _amb_maliyet;
            }
            set
            {
                _amb_maliyet = value;
            }
        }
        /// <summary>
        /// The four weight fields are independent floats. net_agirlik is not derived from
        /// brut_agirlik and dara_agirlik here.
        /// </summary>
        public float amb_agirlik { get; set; } = 0;
        public float brut_agirlik { get; set; } = 0;
        public float dara_agirlik { get; set; } = 0;
        public float net_agirlik { get; set; } = 0;
        public short satir_tipi { get; set; } = 0;
        public float otv_oran { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _birim_otv = default(decimal);
        public decimal birim_otv
        {
            get
            {
                return _birim_otv;
            }
            set
            {
                _birim_otv = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _otv_tutar = default(decimal);
        public decimal otv_tutar
        {
            get
            {
                return _otv_tutar;
            }
            set
            {
                _otv_tutar = value;
            }
        }
        /// <summary>
        /// Like belge_tarihi, taken from DateTime.Today when the instance is built, so both dates
        /// match on a new object.
        /// </summary>
        public DateTime teslim_tarihi { get; set; } = DateTime.Today;
        public string detay_gelir_gider_kodu { get; set; } = "";
        public string detay_gelir_gider_adi { get; set; } = "";
        public float bos_amb_miktar { get; set; } = 0;
        public string detay_nakliye_bilgisi { get; set; } = "";
        public float musteri_miktar { get; set; } = 0;
        public float isk4_yuzde { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _isk4_tutar = default(decimal);
        public decimal isk4_tutar
        {
            get
            {
                return _isk4_tutar;
            }
            set
            {
                _isk4_tutar = value;
            }
        }
        public float isk5_yuzde { get; set; } = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _isk5_tutar = default(decimal);
        public decimal isk5_tutar
        {
            get
            {
                return _isk5_tutar;
            }
            set
            {
                _isk5_tutar = value;
            }
        }
        public float nakliye_birim_fiyati { get; set; } = 0;
        public float nakliye_tutari { get; set; } = 0;
        /// <summary>
        /// The girilen_ fields sit beside miktar, birim_fiyat and birim with no link between them,
        /// so changing one does not update the other.
        /// </summary>
        public float girilen_miktar { get; set; } = 0;
        public float girilen_birim_fiyat { get; set; } = 0;
        public string girilen_birim { get; set; } = "";
        /// <summary>
        /// A long that is zero by default. Nothing here ties it to another table's key.
        /// </summary>
        public long detay_siparis_ref_no { get; set; } = 0;
        public string stok_lokasyon_kodu { get; set; } = "";
        public long yeni_yedek2 { get; set; } = 0;
        public long yeni_yedek3 { get; set; } = 0;
    }

}
