/*
 * Describes one row of the tbl_irsaliye table as a flat set of settable properties, so
 * Dapper.Contrib can build its SQL from the class. The Table attribute gives the table name, each
 * property name is used as a column name, and ref_no is marked as the key. Property initializers
 * give every field a starting value, so an instance can be filled in part and written without null
 * strings. No code here computes or checks the totals, rates or dates; any relation between them
 * is kept by whoever sets them.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.akilli
{
	[Table("tbl_irsaliye")]
	public class tbl_irsaliye
	{
		/// <summary>
		/// Dapper.Contrib treats a [Key] property as database-generated: Insert leaves it out of
		/// the column list and returns the new identity, while Get, Update and Delete find the row
		/// by it, so the default 0 is never written on insert.
		/// </summary>
		[Key]
		public long ref_no { get; set; } = 0;
		public int islem_tipi { get; set; } = 0;
		/// <summary>
		/// DateTime.Today is read each time an instance is built and carries no time of day; the
		/// time is kept apart as text in belge_saati.
		/// </summary>
		public DateTime belge_tarihi { get; set; } = DateTime.Today;
		public string cari_kodu { get; set; } = "";
		public string cari_ad_unvan { get; set; } = "";
		public string cari_grubu { get; set; } = "";
		public string belge_no { get; set; } = "";
		public string aciklama { get; set; } = "";
		public string satis_temsilcisi { get; set; } = "";
		public decimal kdv_matrah1 { get; set; } = 0;
		public decimal tutar_tl { get; set; } = 0;
		public decimal tutar_dvz { get; set; } = 0;
		public Int16 belge_durumu { get; set; } = 0;
		public string belge_saati { get; set; } = "";
		public Int16 islem_kodu { get; set; } = 0;
		/// <summary>
		/// Non-empty text defaults such as this one are written to the table as they are when the
		/// caller leaves them unset.
		/// </summary>
		public string satis_sekli { get; set; } = "AÇIK HESAP";
		public string belge_para_birimi { get; set; } = "TL";
		public int valor { get; set; } = 0;
		public DateTime teslim_tarihi { get; set; } = DateTime.Today;
		public string teslim_sekli { get; set; } = "Yerinde";
		/// <summary>
		/// Unlike the other amounts this starts at 1, so a value multiplied or divided by it stays
		/// unchanged until a real value is set.
		/// </summary>
		public decimal kur_dvz { get; set; } = 1;
		public string izin_veren { get; set; } = "2";
		public string yaziyla_tutar { get; set; } = "";
		public decimal kdv_matrah2 { get; set; } = 0;
		public decimal kdv_tl { get; set; } = 0;
		public decimal kdv_dvz { get; set; } = 0;
		public decimal kdv_matrah3 { get; set; } = 0;
		public decimal toplam_tl { get; set; } = 0;
		public decimal toplam_dvz { get; set; } = 0;
		public decimal kdv_matrah4 { get; set; } = 0;
		public int taksit_sayisi { get; set; } = 0;
		public int taksit_odeme_gunu { get; set; } = 0;
		/// <summary>
		/// Rates here and below are float while amounts are decimal; C# has no implicit conversion
		/// between the two, so a rate times an amount needs an explicit cast, and a float holds a
		/// value such as 0.18 only approximately.
		/// </summary>
		public float isk1_yuzde { get; set; } = 0;
		public decimal isk1_tutar { get; set; } = 0;
		public float isk2_yuzde { get; set; } = 0;
		public decimal isk2_tutar { get; set; } = 0;
		public float ort_vade { get; set; } = 0;
		public float uyg_vade { get; set; } = 0;
		public decimal pesinat { get; set; } = 0;
		/// <summary>
		/// Stored as text, while teklif_ref_no is long and siparis_ref_no is int, so these
		/// references can't be compared without conversion.
		/// </summary>
		public string irsaliye_ref_no { get; set; } = "";
		public long teklif_ref_no { get; set; } = 0;
		public int top1_perakende { get; set; } = 1;
		public int siparis_ref_no { get; set; } = 0;
		public int yedek_kod2 { get; set; } = 0;
		public string gel_gid_cari_kodu { get; set; } = "";
		public string gel_gid_cari_ad_unvan { get; set; } = "";
		public float bagkur_oran { get; set; } = 0;
		public decimal bagkur_tutar { get; set; } = 0;
		public float stopaj_oran { get; set; } = 0;
		public decimal stopaj_tutar { get; set; } = 0;
		public float ssdf_oran { get; set; } = 0;
		public decimal ssdf_tutar { get; set; } = 0;
		public float borsa_oran { get; set; } = 0;
		public decimal borsa_tutar { get; set; } = 0;
		public float kom_oran { get; set; } = 0;
		public decimal kom_tutar { get; set; } = 0;
		public float kom_kdv_oran { get; set; } = 0;
		public decimal kom_kdv_tutar { get; set; } = 0;
		public decimal otv_tutar { get; set; } = 0;
		public float masraf_toplami { get; set; } = 0;
		public decimal kdv_orani1 { get; set; } = 0;
		public decimal kdv_orani2 { get; set; } = 0;
		public decimal kdv_orani3 { get; set; } = 0;
		public decimal kdv_orani4 { get; set; } = 0;
		public decimal kdv_orani5 { get; set; } = 0;
		public decimal kdv_tutari1 { get; set; } = 0;
		public decimal kdv_tutari2 { get; set; } = 0;
		public decimal kdv_tutari3 { get; set; } = 0;
		public decimal kdv_tutari4 { get; set; } = 0;
		public decimal kdv_tutari5 { get; set; } = 0;
		public decimal kdv_matrah5 { get; set; } = 0;
		public string islem_notu { get; set; } = "";
		public string nakliye_bilgisi { get; set; } = "";
		public string nakliye_tel { get; set; } = "";
		public string nakliye_adi { get; set; } = "";
		public string teslimat_adresi { get; set; } = "";
		public string tasiyici_vkn { get; set; } = "";
		public string sofor_ad { get; set; } = "";
		public string sofor_soyad { get; set; } = "";
		public string sofor_telefon { get; set; } = "";
		public string sofor_tckn { get; set; } = "";
		public string plaka_no { get; set; } = "";
		public string dorse_no { get; set; } = "";
		public float damga_vergisi_orani { get; set; } = 0;
		public decimal damga_vergisi_tutari { get; set; } = 0;
		public float nakliye_bedeli { get; set; } = 0;
		public string nakliye_para_birimi { get; set; } = "";
		public string teslimat_ulke { get; set; } = "";
		public string teslimat_il { get; set; } = "";
		public string teslimat_ilce { get; set; } = "";
		public string teslimat_posta_kodu { get; set; } = "";
		public float ek2_oran { get; set; } = 0;
		public decimal ek2_tutar { get; set; } = 0;
		public float ek3_oran { get; set; } = 0;
		public decimal ek3_tutar { get; set; } = 0;
		public float tev_oran { get; set; } = 0;
		public decimal tev_tutar { get; set; } = 0;

		/// <summary>
		/// Property initializers run before this empty body, so every instance already holds the
		/// defaults above.
		/// </summary>
		public tbl_irsaliye()
		{

		}

	}
}
