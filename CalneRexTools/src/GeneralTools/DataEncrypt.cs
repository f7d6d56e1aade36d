using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace GeneralTools
{
    /// <summary>
    /// DES Encrypt and Decrept
    /// </summary>
    public static class DataEncrypt
    {
        /// <summary>
        /// Encrypt the data stream with a DES algorithm
        /// </summary>
        /// <param name="StrSource"></param>
        /// <param name="strKey"></param>
        /// <param name="strIV"></param>
        /// <param name="Encrypt"></param>
        /// <returns></returns>
        public static string Encrypt(string StrSource, string strKey, string strIV, bool Encrypt)
        {
            MemoryStream MS;
            CryptoStream CS;
            string StrDestination = "";

            if (Encrypt == true)
            {
                //Encryption method
                MS = new MemoryStream();
                //Da data type using 
                DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                //Create objects CS layer incrementally MS Buffer
                CS = new CryptoStream(MS, DES.CreateEncryptor(Encoding.UTF8.GetBytes(strKey), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Write);
                StreamWriter SW = new StreamWriter(CS);
                //Encrypted data to write CS
                SW.WriteLine(StrSource);
                SW.Close();
                //Enforce encryption, converted to BASE64 string type announced
                StrDestination = Convert.ToBase64String(MS.ToArray());
            }
            else
            {
                //Decryption Method
                MS = new MemoryStream(Convert.FromBase64String(StrSource));
                //Da execution unit using DES
                DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                //Create objects CS layer incrementally MS Buffer
                CS = new CryptoStream(MS, DES.CreateDecryptor(Encoding.UTF8.GetBytes(strKey), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Read);
                //Create objects CS incrementally layer SR stream buffer
                StreamReader SR = new StreamReader(CS);
                //CS decoding out in SR and stored in StrDestination
                StrDestination = SR.ReadLine();
                SR.Close();
            }
            CS.Close();
            MS.Close();
            return StrDestination;
        }
    }
}
