/*
 * Downloads a camera image for a plate and receipt into a folder, saves a copy stretched to a
 * fixed size next to it and returns both paths in a PlakaModel. A failure in folder creation,
 * deletion or download yields an empty model.
 */
using KantarWinService.models;
using System;
using System.IO;
using System.Net;
using System.Drawing;

namespace KantarWinService.Tools
{
    public class ResimDownload
    {
        public ResimDownload() { }


        /// <summary>
        /// Paths are the plate, receipt and camera joined by underscores plus "orj.jpg" or
        /// "res.jpg". For example, plakaNo 34AB, makbuzNo 12 and kameraNo 1 give 34AB_12_1orj.jpg.
        /// When hes is 10002, nothing is deleted or downloaded, but both paths are still returned.
        /// </summary>
        public PlakaModel DownloadAndProcessImage(string imageUrl, string fotoKlasor, string plakaNo, string makbuzNo,
            string username, string password, string kameraNo, int img_width, int img_height, int hes = 0)
        {
            PlakaModel response = new PlakaModel();
            try
            {
                if (!Directory.Exists(fotoKlasor))
                    Directory.CreateDirectory(fotoKlasor);

                string imagePath = Path.Combine(fotoKlasor, plakaNo + "_" + makbuzNo + "_" + kameraNo + "orj.jpg");
                string resizePath = Path.Combine(fotoKlasor, plakaNo + "_" + makbuzNo + "_" + kameraNo + "res.jpg");

                if (hes != 10002)
                {
                    if (File.Exists(imagePath)) File.Delete(imagePath);
                    if (File.Exists(resizePath)) File.Delete(resizePath);

                    using (WebClient webClient = new WebClient())
                    {
                        // Credentials are attached only when both username and password are
                        // non-blank after trimming. A null value throws here and ends in the catch
                        // below.
                        if (username.Trim() != "" && password.Trim() != "")
                        {
                            // Basic Authentication ayarı
                            webClient.Credentials = new NetworkCredential(username, password);
                        }
                        webClient.DownloadFile(imageUrl, imagePath);
                    }

                    // ResizeImage swallows its own errors, so resim2 is set even when the resized
                    // file was not written.
                    ResizeImage(imagePath, resizePath, img_width, img_height);
                }
                response.resim1 = imagePath;
                response.resim2 = resizePath;
            }
            catch (Exception e)
            {
                response = new PlakaModel();
            }

            return response;
        }

        /// <summary>
        /// Stretches the image to exactly width by height without keeping its aspect ratio and
        /// saves it as JPEG. A zero or negative size makes Bitmap throw, which the empty catch
        /// absorbs.
        /// </summary>
        private void ResizeImage(string inputPath, string outputPath, int width, int height)
        {
            try
            {
                using (Image image = Image.FromFile(inputPath))
                using (Bitmap resizedImage = new Bitmap(width, height))
                using (Graphics g = Graphics.FromImage(resizedImage))
                {
                    g.DrawImage(image, 0, 0, width, height);
                    resizedImage.Save(outputPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
