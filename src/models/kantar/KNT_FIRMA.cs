/*
 * Maps the KNT_FIRMA table: firm code, names, address, tax data, contact details, a KARALISTE
 * flag, a contract date and a total fee, keyed on ANAH. Defaults come from property initializers
 * rather than a constructor, so every string starts empty.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_FIRMA")]
    public class KNT_FIRMA
    {
        [Key]
        public int ANAH { get; set; } = 0;
        public string KOD { get; set; } = "";
        public string ACK { get; set; } = "";
        public string ADR1 { get; set; } = "";
        public string ADR2 { get; set; } = "";
        public string VERGINO { get; set; } = "";
        public string VERGIDAIRE { get; set; } = "";
        public string ILGILI { get; set; } = "";
        public string REF { get; set; } = "";
        public bool KARALISTE { get; set; } = false;
        /// <summary>
        /// Unlike most dates in these models, this default uses DateTime.Now. It keeps the
        /// construction time, for example 14:35, rather than midnight.
        /// </summary>
        public DateTime SOZLEME_TARIHI { get; set; } = DateTime.Now;
        public int KULLANIMDA { get; set; } = 0;
        public string EPOSTA { get; set; } = "";
        public string IL { get; set; } = "";
        public string ILCE { get; set; } = "";
        public string SEMT { get; set; } = "";
        public string TEL { get; set; } = "";
        public string TIP { get; set; } = "";
        /// <summary>
        /// The explicit backing field behaves like an auto-property; the getter and setter add no
        /// checks.
        /// </summary>
        private decimal _toplam_ucret = 0;
        public decimal TOPLAM_UCRET
        {
            get
            {
                return _toplam_ucret;
            }
            set
            {
                _toplam_ucret = value;
            }
        }
        public string FIRMNAME { get; set; } = "";
        public string ACK1 { get; set; } = "";
        public string ACK2 { get; set; } = "";



    }

  
}
