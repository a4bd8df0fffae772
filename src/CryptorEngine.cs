/*
 * Converts strings to and from Base64 ciphertext. Encrypt feeds UTF-8 bytes in and Decrypt turns
 * the result back into UTF-8 text, and both go through Transform, which rereads the key from
 * appSettings and builds a new cipher object on each call. A string encrypted with one useHashing
 * value decrypts only with the same value, because the flag changes the key bytes.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace SynoLia
{
    // TripleDES (ECB, PKCS7) with the key SKey of appSettings, MD5-hashed when useHashing: the algorithm of Service1.Decrypt.
    public class CryptorEngine
    {
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
            return Convert.ToBase64String(Transform(toEncryptArray, useHashing, true));
        }

        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] toDecryptArray = Convert.FromBase64String(cipherString);
            return UTF8Encoding.UTF8.GetString(Transform(toDecryptArray, useHashing, false));
        }

        private static byte[] Transform(byte[] data, bool useHashing, bool encrypt)
        {
            string key = (string)new AppSettingsReader().GetValue("SKey", typeof(String));
            byte[] keyArray;
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
            {
                // MD5 always yields 16 bytes, a two-key TripleDES key. Unhashed, the UTF-8 bytes
                // of SKey must come to 16 or 24, or assigning tdes.Key throws.
                keyArray = UTF8Encoding.UTF8.GetBytes(key);
            }
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = encrypt ? tdes.CreateEncryptor() : tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(data, 0, data.Length);
            tdes.Clear();
            return resultArray;
        }
    }
}
