/*
 * Encrypts text to Base64 and back with Triple DES in ECB mode and PKCS7 padding, keyed from the
 * SecurityKey app setting. Encrypt and Decrypt each build a fresh provider through CreateProvider,
 * so a value only decrypts with the same setting and useHashing flag it was encrypted with.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Component
{
    public static class TripleDESEncryption
    {
        // the key is the site's web.config <appSettings> "SecurityKey"
        private static TripleDESCryptoServiceProvider CreateProvider(bool useHashing)
        {
            string sKey = ConfigurationManager.AppSettings["SecurityKey"];
            byte[] keyArray = Encoding.UTF8.GetBytes(sKey);
            // Hashing turns any key text into a 16-byte MD5 digest, which is a valid Triple DES
            // key length; without it, the UTF-8 bytes of the setting must be 16 or 24 long or
            // setting Key throws.
            if (useHashing)
            {
                using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                    keyArray = md5.ComputeHash(keyArray);
            }
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;
            return tdes;
        }

        public static string Encrypt(string text, bool useHashing)
        {
            // Encrypt has no empty-text shortcut: PKCS7 always adds padding, so an empty text
            // becomes one 8-byte block (12 Base64 characters), and a 5-byte text is padded to 8 as
            // well.
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(text);
            using (TripleDESCryptoServiceProvider tdes = CreateProvider(useHashing))
            {
                byte[] resultArray = tdes.CreateEncryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return Convert.ToBase64String(resultArray);
            }
        }

        public static string Decrypt(string text, bool useHashing)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            byte[] toDecryptArray = Convert.FromBase64String(text);
            using (TripleDESCryptoServiceProvider tdes = CreateProvider(useHashing))
            {
                byte[] resultArray = tdes.CreateDecryptor().TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                return Encoding.UTF8.GetString(resultArray);
            }
        }
    }
}
