/*
 * Turns image bytes into a Bitmap, and also writes them, with one extra byte appended, to a fixed
 * file in an images folder; null returns null.
 */
using System.IO;
using System.Linq;
using Android.Graphics;

namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public static class Extensions
    {
        public static Bitmap ToImage(this byte[] bytes)
        {
            if (bytes != null)
            {

                var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(path, "images"));

                string imagePath = System.IO.Path.Combine(path, "images", "temp_logo.jpg");
                File.WriteAllBytes(imagePath, bytes.Concat(new byte[] { 0xD9 }).ToArray());

                // The bitmap decoded from the file is discarded; the result comes from the
                // original bytes.
                BitmapFactory.DecodeFile(imagePath);

                return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            }

            return null;
        }
    }
}
