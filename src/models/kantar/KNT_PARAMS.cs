/*
 * Maps the KNT_PARAMS table through the lowercase class knt_params. A row holds a group name with
 * five text values, a status, a serial id and a date, keyed on id.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_PARAMS")]
    public class knt_params
    {
        [Key]
        public int id { get; set; } = 0;
        public DateTime tarih { get; set; } = DateTime.Today;
        public string grup { get; set; } = "";
        public string ack1 { get; set; } = "";
        public string ack2 { get; set; } = "";
        public string ack3 { get; set; } = "";
        public string ack4 { get; set; } = "";
        public string ack5 { get; set; } = "";
        public int durum { get; set; } = 0;
        public string serial_id { get; set; } = "";

    }

  

}
