// Stand-in for the maker's framework COSystemLib (namespace COSystemLib.Base):
// only the members that RegisterManager and RegisterManagerLib call, written from their callers.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;

namespace COSystemLib.Base
{
    /// <summary>Result of a database or mail call: Code 100 (or > 0) on success, negative on failure.</summary>
    public class ReturnCode
    {
        public int Code { get; set; }
        public string Summary { get; set; }
        public string Message { get; set; }
    }

    /// <summary>The parameters handed to DataSource; one added without a value is an output parameter.</summary>
    public class ParameterList
    {
        private readonly List<SqlParameter> items = new List<SqlParameter>();

        public void addParameter(string name, object value)
        {
            items.Add(new SqlParameter(name, value ?? DBNull.Value));
        }

        public void addParameter(string name, SqlDbType type, int size, object value)
        {
            items.Add(new SqlParameter(name, type, size) { Value = value ?? DBNull.Value });
        }

        public void addParameter(string name, SqlDbType type, int size)
        {
            items.Add(new SqlParameter(name, type, size) { Direction = ParameterDirection.Output });
        }

        public SqlParameter getParameter(int index)
        {
            return items[index];
        }

        public void clareParameters()
        {
            items.Clear();
        }

        public int Count
        {
            get { return items.Count; }
        }
    }

    /// <summary>Four values handed back together (RegisterCreditInfo.SaveRecommenFile).</summary>
    public class d<T1, T2, T3, T4>
    {
        public d(T1 item1, T2 item2, T3 item3, T4 item4)
        {
            Item1 = item1; Item2 = item2; Item3 = item3; Item4 = item4;
        }

        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }
        public T3 Item3 { get; private set; }
        public T4 Item4 { get; private set; }
    }

    public static class PublicFuction
    {
        public static int CNullToInt(object value)
        {
            int i;
            return value != null && value != DBNull.Value && int.TryParse(Convert.ToString(value).Trim(), out i) ? i : (int)CNullToDec(value);
        }

        public static long CNullToInt64(object value)
        {
            long i;
            return value != null && value != DBNull.Value && long.TryParse(Convert.ToString(value).Trim(), out i) ? i : (long)CNullToDec(value);
        }

        public static decimal CNullToDec(object value)
        {
            decimal d;
            return value != null && value != DBNull.Value && decimal.TryParse(Convert.ToString(value).Trim(), out d) ? d : 0m;
        }

        public static string CNullToStr(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static string CStrToSqlStr(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        public static string Encrypt(string text)
        {
            using (var aes = CreateAes())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text)
        {
            using (var aes = CreateAes())
            {
                byte[] cipher = Convert.FromBase64String(text ?? "");
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        // The key comes from the program's settings (appSettings "EncryptKey").
        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Settings.Get("EncryptKey") ?? ""));
                aes.Key = hash;
                byte[] iv = new byte[16];
                Array.Copy(hash, iv, 16);
                aes.IV = iv;
            }
            return aes;
        }
    }

    /// <summary>
    /// The program's appSettings, read from its config file directly: once a page's HttpContext is set,
    /// Mono's ConfigurationManager looks for a web.config instead.
    /// </summary>
    public static class Settings
    {
        private static KeyValueConfigurationCollection items;

        public static string Get(string key)
        {
            if (items == null)
                items = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile },
                    ConfigurationUserLevel.None).AppSettings.Settings;
            KeyValueConfigurationElement item = items[key];
            return item == null ? null : item.Value;
        }
    }
}
