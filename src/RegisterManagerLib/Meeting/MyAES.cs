/*
 * Offers static string helpers: an MD5 digest written as lowercase hex, and AES encryption and
 * decryption of UTF-8 text, with the ciphertext carried as Base64. Encrypt and Decrypt mirror each
 * other step for step. A string survives the round trip only when both are given the same key
 * string, whose UTF-8 bytes become the raw key and so must be 16, 24 or 32 bytes long.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace RegisterManagerLib.Meeting
{
   public class MyAES
   {
       #region ========加密类========

       public static string GetMD5(string myString)
       {
           MD5 md5 = new MD5CryptoServiceProvider();
           byte[] fromData = System.Text.Encoding.UTF8.GetBytes(myString);
           byte[] targetData = md5.ComputeHash(fromData);

           // Starts as null because += on a null string concatenates as empty; the 16-byte digest
           // becomes 32 hex characters, two per byte.
           string byte2String = null;
           for (int i = 0; i < targetData.Length; i++)
           {
               byte2String += targetData[i].ToString("x2");
           }

           return byte2String;
       }


       public static string Encrypt(string toEncrypt, string key)
       {
           byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
           byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

           RijndaelManaged rDel = new RijndaelManaged();
           rDel.Key = keyArray;
           rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
           rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
           ICryptoTransform cTransform = rDel.CreateEncryptor();
           byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

           return Convert.ToBase64String(resultArray, 0, resultArray.Length);

       }

       #endregion

       #region ========解密类========

       public static string Decrypt(string toDecrypt, string key)
       {
           byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
           // Throws FormatException when the text is not Base64; a wrong key or damaged data
           // usually fails the PKCS7 padding check with a CryptographicException.
           byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

           RijndaelManaged rDel = new RijndaelManaged();
           rDel.Key = keyArray;
           rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
           rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
           ICryptoTransform cTransform = rDel.CreateDecryptor();
           byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

           return System.Text.Encoding.UTF8.GetString(resultArray);

       }

       #endregion
   }
}
