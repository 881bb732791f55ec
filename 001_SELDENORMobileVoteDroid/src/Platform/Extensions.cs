using System.IO;
using System.Linq;
using Android.Graphics;
using Environment = System.Environment;

namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public static class Extensions
    {
        /// <summary>
        /// Writes a copy of the bytes with an extra end byte to the pictures folder, but the Bitmap
        /// is decoded from the bytes as given.
        /// </summary>
        public static Bitmap ToImage(this byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }

            string externalStoragePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            //Create Directory /pictures/images
            Directory.CreateDirectory(Path.Combine(externalStoragePath, "images"));

            //In this directory Save the image
            string imagePath = Path.Combine(externalStoragePath, "images", "temp_logo.jpg");

            //Append the end marker byte
            var jpgWithFooter = bytes.Concat(new byte[]{ 0xd9 }).ToArray();

            File.WriteAllBytes(imagePath, jpgWithFooter);
            BitmapFactory.DecodeFile(imagePath);

            //Get bitMap
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }
    }
}
