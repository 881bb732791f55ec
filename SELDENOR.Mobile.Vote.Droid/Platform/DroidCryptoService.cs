/*
 * Decrypts a byte array into a string using AES in CBC mode, registered as the Android
 * ICryptoService. The key comes from the caller's password string, and the IV is a fixed 16-byte
 * value. Decryption runs as a stream chain over the input bytes, and the text is read back in one
 * pass.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.Util;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Vote.Droid.Platform;

[assembly: Xamarin.Forms.Dependency(typeof(DroidCryptoService))]
namespace SELDENOR.Mobile.Vote.Droid.Platform
{
    public class DroidCryptoService : ICryptoService
    {
        public  string Decrypt(byte[] bytes, string cryptoKey)
        {
            string decryptedStr = string.Empty;
            using (RijndaelManaged rijndaelCipher = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
            })
            {
                // With a null salt the derivation is deterministic, so the same password always
                // yields the same key. Taking 32 bytes gives a 256-bit AES key.
                var pwdBytes = new PasswordDeriveBytes(cryptoKey, null);

                rijndaelCipher.Key = pwdBytes.GetBytes(32);
                // The default Rijndael block size is 128 bits, so this string must encode to
                // exactly 16 UTF-8 bytes. Every call uses the same IV.
                rijndaelCipher.IV = Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");
                ICryptoTransform transform = rijndaelCipher.CreateDecryptor(rijndaelCipher.Key, rijndaelCipher.IV);

                using (MemoryStream memStream = new MemoryStream(bytes))
                {
                    using (CryptoStream cryptStream = new CryptoStream(memStream, transform, CryptoStreamMode.Read))
                    {
                        using (StreamReader sr = new StreamReader(cryptStream))
                        {
                            // Reading pulls the ciphertext through the decryptor and removes the
                            // padding at the end. A wrong password or corrupt input usually
                            // surfaces here as a CryptographicException. The StreamReader decodes
                            // the result as UTF-8 unless the plaintext begins with a byte-order
                            // mark.
                            decryptedStr = sr.ReadToEnd();
                        }
                    }
                }
            }

            return decryptedStr;


        }
    }

}
