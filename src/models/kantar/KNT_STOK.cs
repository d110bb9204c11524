/*
 * Maps the KNT_STOK table: stock code, names, price, unit, three barcodes and a contract date,
 * keyed on ANAH, with defaults set by property initializers.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_STOK")]
    public class KNT_STOK
    {
        [Key]
        public int ANAH { get; set; } = 0;
        public string KOD { get; set; } = "";
        public string ACK { get; set; } = "";
        private decimal _fiyat = 0;
        /// <summary>
        /// FIYAT uses an explicit backing field but adds no checks, so any decimal, including a
        /// negative one, is stored exactly as given.
        /// </summary>
        public decimal FIYAT
        {
            get
            {
                return _fiyat;
            }
            set
            {
                _fiyat = value;
            }
        }
        public string BIRIM { get; set; } = "";
        public int REF { get; set; } = 0;
        public string BARKOD1 { get; set; } = "";
        public string BARKOD2 { get; set; } = "";
        public string BARKOD3 { get; set; } = "";
        public DateTime SOZLEME_TARIHI { get; set; } = DateTime.Now;
        public string FIRMNAME { get; set; } = "";
        public string ACK1 { get; set; } = "";
        public string ACK2 { get; set; } = "";



    }
}
