/*
 * Turns strings into Base64 text and back using DES with a fixed key and IV. Encode writes the
 * text plus a line break through a CryptoStream into memory, then Base64-encodes the bytes; Decode
 * reverses this and reads back one line. Each call builds a new provider from the same key and IV,
 * so equal inputs always give equal encoded text.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace Rendario.Mail {
    public static class CryptoString {

        private static  byte[] SECRET_KEY = new byte[] {1, 2, 3, 4, 5, 6, 7, 8};  // 8 bytes, placeholder

        public static string Encode(string plainString) {

            // Null is treated as the empty string, so Encode(null) and Encode("") return the same
            // text.
            byte[] cypher_byte_array = Encrypt(plainString ?? "", GetCryptoProvider());
            return Convert.ToBase64String(cypher_byte_array);
        }

        public static string Decode(string encodedString) {
            byte[] cypher_byte_array = Convert.FromBase64String(encodedString ?? "");
            // Only the first decrypted line is returned, so a string that holds its own line
            // breaks comes back cut at the first one.
            return Decrypt(cypher_byte_array, GetCryptoProvider());
        }

        private static SymmetricAlgorithm GetCryptoProvider() {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            provider.Key = SECRET_KEY;
            provider.IV = new byte[] {100, 174, 58, 186, 149, 19, 174, 230};
            return provider;
        }

        private static byte[] Encrypt(string plainText, SymmetricAlgorithm cryptoProvider) {
            MemoryStream ms = new MemoryStream();
            CryptoStream encStream = new CryptoStream(
                ms,
                cryptoProvider.CreateEncryptor(),
                CryptoStreamMode.Write);

            StreamWriter sWriter = new StreamWriter(encStream);
            // WriteLine adds the line terminator that ReadLine in Decrypt needs to recover the
            // text.
            sWriter.WriteLine(plainText);
            // Closing the writer flushes it and closes the CryptoStream, which writes the final
            // padded block into ms; ToArray still returns the bytes after ms has been closed by
            // this chain.
            sWriter.Close();
            encStream.Close();

            byte[] buffer = ms.ToArray(); //Gets the encrypted memory stream as Byte[].
            ms.Close();

            return buffer;
        }

        private static string Decrypt(byte[] cypherText, SymmetricAlgorithm cryptoProvider) {
            MemoryStream ms = new MemoryStream(cypherText);
            CryptoStream decStream = new CryptoStream(
                ms,
                cryptoProvider.CreateDecryptor(),
                CryptoStreamMode.Read);
            StreamReader sReader = new StreamReader(decStream);

            string val = sReader.ReadLine();

            sReader.Close();
            decStream.Close();
            ms.Close();

            return val;
        }
    }
}
