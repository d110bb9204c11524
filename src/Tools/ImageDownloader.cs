/*
 * Downloads a picture from a URL to a local file and reports the saved path in a PlakaModel. It
 * also holds two static helpers: one fetches image bytes with Basic credentials, and one shrinks
 * encoded image bytes toward a byte limit. DownloadUrlPictureMain drives the streamed download.
 * Any exception there, including the abort after the five-minute wait, ends as an unfilled model
 * rather than propagating. The two helpers share no state with the download path and work on their
 * own.
 */
using KantarWinService.models;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace KantarWinService.Tools
{

    public class ImageDownloader
    {
        /// <summary>
        /// A successful download fills resim1 with the saved file; a failure returns the
        /// PlakaModel unfilled, as ResimDownload does.
        /// </summary>
        public async Task<PlakaModel> DownloadUrlPictureMain(string imageUrl, string picturePath)
        {
            PlakaModel plakaModel = new PlakaModel();
            try
            {
                await DownloadFileUsingHttpWebRequestAsync(imageUrl, picturePath);
                plakaModel.resim1 = picturePath;
            }
            catch (Exception ex)
            {
            }
            return plakaModel;
        }

        private async Task DownloadFileUsingHttpWebRequestAsync(string url, string filePath)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 300000; // 300 saniye

            // Timeout does not apply to async requests, so the request is aborted when it runs out.
            Task<WebResponse> cevap = request.GetResponseAsync();
            // If the five-minute delay finishes first, Abort cancels the request, so awaiting
            // cevap on the next line throws a WebException that the caller's catch absorbs.
            if (await Task.WhenAny(cevap, Task.Delay(request.Timeout)) != cevap) request.Abort();
            // The target file is opened only once a response exists. FileMode.Create then replaces
            // any earlier file at filePath.
            using (HttpWebResponse response = (HttpWebResponse)await cevap)
            using (Stream responseStream = response.GetResponseStream())
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                await responseStream.CopyToAsync(fileStream);
            }
        }

        /// <summary>
        /// Returns the whole response body as bytes. Credentials go both through the handler and as
        /// an explicit Basic header, built from the base64 of ASCII "username:password", so the
        /// first request already carries authorization.
        /// </summary>
        private static async Task<byte[]> DownloadImageAsync(string url, string username, string password)
        {
            using (var handler = new HttpClientHandler())
            {
                handler.Credentials = new NetworkCredential(username, password);
                handler.PreAuthenticate = true;
                using (HttpClient client = new HttpClient(handler))
                {
                    var authToken = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{password}"));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authToken);
                    return await client.GetByteArrayAsync(url);
                }
            }
        }

        /// <summary>
        /// Returns the input unchanged when it fits maxSizeInBytes. Otherwise it scales both sides
        /// by the square root of the size ratio, so the pixel count drops by that ratio, and
        /// re-encodes as JPEG. Decoding runs before the size check, so the bytes must form a
        /// readable image even when already small enough.
        /// </summary>
        private static byte[] ResizeImageIfNeeded(byte[] imageBytes, long maxSizeInBytes)
        {
            using (MemoryStream ms = new MemoryStream(imageBytes))
            using (Image image = Image.FromStream(ms))
            {
                if (imageBytes.Length <= maxSizeInBytes)
                    return imageBytes; // Dosya zaten küçük, boyutlandırmaya gerek yok

                // Görseli yeniden boyutlandır
                double ratio = Math.Sqrt((double)maxSizeInBytes / imageBytes.Length);
                // Example: 4,000,000 bytes against a 1,000,000 limit gives ratio 0.5, so a
                // 2000x1500 image becomes 1000x750. The int casts drop any fraction.
                int newWidth = (int)(image.Width * ratio);
                int newHeight = (int)(image.Height * ratio);

                using (Bitmap resized = new Bitmap(newWidth, newHeight))
                {
                    using (Graphics g = Graphics.FromImage(resized))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(image, 0, 0, newWidth, newHeight);
                    }

                    using (MemoryStream resizedMs = new MemoryStream())
                    {
                        resized.Save(resizedMs, ImageFormat.Jpeg);
                        return resizedMs.ToArray();
                    }
                }
            }
        }
    }
}
