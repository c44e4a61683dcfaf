/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using PKCS7 padding, a 256-bit key and
 * a 256-bit block, and returns or takes the ciphertext as Base64. The key and IV are the UTF-8
 * bytes of caller-supplied strings. The static fields hold them for the parameterless encrypt and
 * decrypt, so setPrmKey must run before either is called. Every call builds a fresh cipher object.
 */
using UnityEngine;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class AppEncrypt
{
    /// <summary>
    /// Static, so one key and IV pair is shared by all callers, even though setPrmKey is an
    /// instance method.
    /// </summary>
    public static string prmKey = string.Empty;
    public static string prmInitVector = string.Empty;

    public void setPrmKey(string key, string iv)
    {
        prmKey = key;
        prmInitVector = iv;
    }
    public static string encrypt(string toEncrypt)
    {
        return EncryptAes256(prmKey, prmInitVector, toEncrypt);
    }
    public static string decrypt(string toDecrypt)
    {
        return DecryptAes256(prmKey, prmInitVector, toDecrypt);
    }

    public static string EncryptAes256(string prmKey, string prmInitVector, string toEncrypt)
    {
        var rijndael = new RijndaelManaged();
        rijndael.Padding = PaddingMode.PKCS7;
        rijndael.Mode = CipherMode.CBC;
        rijndael.KeySize = 256;
        rijndael.BlockSize = 256;

        // The UTF-8 byte counts must be a key length Rijndael accepts, and the IV must be 32 bytes
        // to match the block, or cipher creation fails.
        var key = Encoding.UTF8.GetBytes(prmKey);
        var iv = Encoding.UTF8.GetBytes(prmInitVector);


        var encryptor = rijndael.CreateEncryptor(key, iv);

        var encryptedData = default(byte[]);
        using (var ms = new MemoryStream())
        {
            using (var encryptStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                var sourceData = Encoding.UTF8.GetBytes(toEncrypt);

                encryptStream.Write(sourceData, 0, sourceData.Length);
                // This writes the padded last block. For a 5-byte input the result is one 32-byte
                // block, which is 44 Base64 characters.
                encryptStream.FlushFinalBlock();
            }
            encryptedData = ms.ToArray();
        }

        return Convert.ToBase64String(encryptedData);
    }


    public static string DecryptAes256(string prmKey, string prmInitVector, string toDecrypt)
    {
        var rijndael = new RijndaelManaged();
        rijndael.Padding = PaddingMode.PKCS7;
        rijndael.Mode = CipherMode.CBC;
        rijndael.KeySize = 256;
        rijndael.BlockSize = 256;

        var key = Encoding.UTF8.GetBytes(prmKey);
        var iv = Encoding.UTF8.GetBytes(prmInitVector);

        var sourceData = Convert.FromBase64String(toDecrypt);
        // The ciphertext length is an upper bound on the plaintext, because padding adds 1 to 32
        // bytes. Unfilled bytes stay zero and are trimmed below.
        var resultData = new byte[sourceData.Length];

        var decryptor = rijndael.CreateDecryptor(key, iv);

        using (var ms = new MemoryStream(sourceData))
        using (var decryptStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
            decryptStream.Read(resultData, 0, resultData.Length);

        return Encoding.UTF8.GetString(resultData).TrimEnd('\0');
    }
}
