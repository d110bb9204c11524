using Dapper;
using KantarWinService.models.melrerel;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;

namespace KantarWinService
{
    public partial class MainForm : Form
    {
        #region wwFlutter
        /// <summary>
        /// Every ten minutes: posts this firm's header, firm, vehicles, codes, files and clients to
        /// the mobile back end; the vehicle, code and file rows sent are marked durum=1 after a 2xx reply.
        /// </summary>
        private void wwFlutterMobil()
        {
            if (txtkantar.wwflutter_url.Trim() == "") return;
            try
            {
                using (var conn = new SqlConnection(Baglan.connectionString()))
                {
                    var model = new vwFlutter { firma_guidstr = txtkantar.guidstr, serial_id = VolumeSerialNumber };
                    model._baslik = conn.QueryFirstOrDefault<quaberenBaslik>("SELECT TOP 1 * FROM quaberenBaslik ORDER BY id") ?? new quaberenBaslik();
                    model._firma = conn.QueryFirstOrDefault<quaberenFirma>("SELECT TOP 1 * FROM quaberenFirma WHERE guidstr=@guidstr", new { guidstr = txtkantar.guidstr }) ?? new quaberenFirma();
                    model._arac = conn.Query<quaberenArac>("SELECT * FROM quaberenArac WHERE durum=0 ORDER BY id").ToList();
                    model._kod = conn.Query<quaberenKod>("SELECT * FROM quaberenKod WHERE durum=0 ORDER BY id").ToList();
                    model._dosya = conn.Query<quaberenDosya>("SELECT * FROM quaberenDosya WHERE durum=0 ORDER BY id").ToList();
                    model._client = conn.Query<quaberenClient>("SELECT * FROM quaberenClient WHERE serial_id=@serial_id ORDER BY id", new { serial_id = VolumeSerialNumber ?? "" }).ToList();
                    if (wwFlutterPost(model))
                    {
                        conn.Execute("UPDATE quaberenArac SET durum=1 WHERE id IN @ids", new { ids = model._arac.Select(x => x.id).ToList() });
                        conn.Execute("UPDATE quaberenKod SET durum=1 WHERE id IN @ids", new { ids = model._kod.Select(x => x.id).ToList() });
                        conn.Execute("UPDATE quaberenDosya SET durum=1 WHERE id IN @ids", new { ids = model._dosya.Select(x => x.id).ToList() });
                    }
                }
            }
            catch (Exception ex)
            {
                MemoYaz("wwFlutterMobil hata:" + ex.Message, "", true);
            }
        }

        /// <summary>
        /// Every five seconds: posts the newest weight (quaberenKg) to the mobile back end.
        /// </summary>
        private void wwFlutterMobilKg()
        {
            if (txtkantar.wwflutter_url.Trim() == "") return;
            try
            {
                using (var conn = new SqlConnection(Baglan.connectionString()))
                {
                    var model = new vwFlutter { firma_guidstr = txtkantar.guidstr, serial_id = VolumeSerialNumber };
                    model._Kg = conn.QueryFirstOrDefault<quaberenKg>("SELECT TOP 1 * FROM quaberenKg ORDER BY tarih DESC, id DESC") ?? new quaberenKg();
                    wwFlutterPost(model);
                }
            }
            catch (Exception ex)
            {
                MemoYaz("wwFlutterMobilKg hata:" + ex.Message, "", true);
            }
        }

        /// <summary>Posts the model as JSON to wwflutter_url and logs the reply; true on a 2xx reply.</summary>
        private bool wwFlutterPost(vwFlutter model)
        {
            using (var client = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(model), System.Text.Encoding.UTF8, "application/json");
                var response = client.PostAsync(txtkantar.wwflutter_url.Trim(), content).Result;
                MemoYaz("wwFlutter " + (int)response.StatusCode + ": " + response.Content.ReadAsStringAsync().Result);
                return response.IsSuccessStatusCode;
            }
        }
        #endregion
    }
}
