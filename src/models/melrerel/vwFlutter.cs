/*
 * Groups a header, a weight reading, a firm row and lists of vehicles, clients, files and codes
 * under one firma_guidstr and serial_id. Every member is initialised, so a new instance has empty
 * lists and blank rows instead of nulls.
 */
namespace KantarWinService.models.melrerel
{
    using System.Collections.Generic;

    public class vwFlutter
    {
        public string firma_guidstr { get; set; } = "";
        public string serial_id { get; set; } = "";
        public quaberenBaslik _baslik { get; set; } = new quaberenBaslik();
        public quaberenKg _Kg { get; set; } = new quaberenKg();
        public quaberenFirma _firma { get; set; } = new quaberenFirma();
        public List<quaberenArac> _arac { get; set; } = new List<quaberenArac>();
        public List<quaberenClient> _client { get; set; } = new List<quaberenClient>();
        public List<quaberenDosya> _dosya { get; set; } = new List<quaberenDosya>();
        public List<quaberenKod> _kod { get; set; } = new List<quaberenKod>();
    }
}
