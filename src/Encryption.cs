using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Globalization;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Class that implements encryption and related functions
    /// </summary>
    public class Encryption
    {
        /// <summary>
        /// Function that interfaces with Windows CSP to generate hash values
        /// we use this instead of .NET version to avoid inconsistencies
        /// </summary>
        /// <param name="phProv">ptr to handle of CSP acquired as a result of this call</param>
        /// <param name="szContainer">reserved for future expansion, set this to null</param>
        /// <param name="szProvider">reserved for future expansion, set this to null</param>
        /// <param name="dwProvType">This must be set to PROV_RSA_FULL</param>
        /// <param name="dwFlags">This must be set to CRYPT_VERIFY_CONTEXT (0xF0000000)</param>
        /// <returns>Success or failure</returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptAcquireContextW(ref IntPtr phProv, string szContainer, string szProvider, uint dwProvType, uint dwFlags);

        /// <summary>
        /// Function that interface with Windows CSP to generate hash values
        /// </summary>
        /// <param name="hProv">handle of CSP (which we obtained using CryptAcquireContext)</param>
        /// <param name="Algid">The hash algorithm to use to compute the hash value (CALG_MD5)</param>
        /// <param name="hKey">handle to a key that the CSP should used to compute a hash value for the key (we don't need that, instead we send NULL)</param>
        /// <param name="dwFlags">Must be zero</param>
        /// <param name="phHash">ptr to hash object handle, the function fills in the variable pointed to by this parameter with the handle of the new hash object</param>
        /// <returns>Success or failure</returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptCreateHash(IntPtr hProv, uint Algid, IntPtr hKey, uint dwFlags, ref IntPtr phHash);

        /// <summary>
        /// Function that interfaces with Windows CSP to generate hash values
        /// </summary>
        /// <param name="hHash">handle of hash object</param>
        /// <param name="pbData">ptr to buffer that contains input data</param>
        /// <param name="dwDataLen">size of the buffer pointed to by pbData</param>
        /// <param name="dwFlags">Must be zero</param>
        /// <returns>Success or failure</returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptHashData(IntPtr hHash, byte[] pbData, uint dwDataLen, uint dwFlags);

        /// <summary>
        /// Function that interfaces with Windows CSP to generate hash values
        /// </summary>
        /// <param name="hHash">handle to hash object on which to query</param>
        /// <param name="dwParam">value of 2 which stands for HP_HASHVAL</param>
        /// <param name="pbData">ptr to buffer that gets given hash value</param>
        /// <param name="dwDataLen">size of the buffer</param>
        /// <param name="dwFlags">Must be zero</param>
        /// <returns>Success or failure</returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptGetHashParam(IntPtr hHash, uint dwParam, byte[] pbData, ref uint dwDataLen, uint dwFlags);

        /// <summary>
        /// Function that interfaces with Windows CSP to generate hash values
        /// </summary>
        /// <param name="hHash">handle to a hash object</param>
        /// <returns>Success or failure</returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptDestroyHash(IntPtr hHash);

        /// <summary>
        /// Function that interfaces with Windows CSP to generate hash values
        /// </summary>
        /// <param name="hProv">handle to CSP obtained previously</param>
        /// <param name="dwFlags">Must be zero</param>
        /// <returns>Success or failure</returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);

        /// <summary>
        /// Encrypts the string into an array of bytes with default AES algorithm.
        /// </summary>
        /// <param name="plainText">The plain text that needs to be encrypted</param>
        /// <param name="Key">The key employed to perform encryption</param>
        /// <param name="IV">Initialization vector used for encryption</param>
        /// <returns>The encrypted string</returns>
        public static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments. 
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException();
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException();
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException();
            byte[] encrypted;

            // Create an Aes object and an encryptor
            // with the specified key and IV. 
            using (Aes aesAlg = Aes.Create())
            {
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(Key, IV);

                // Create the streams used for encryption. 
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream. 
            return encrypted;
        }

        /// <summary>
        /// Encrypts the string into hex string, useful for displaying the cipher text.
        /// </summary>
        /// <param name="plainText">The string text that needs to be encrypted</param>
        /// <param name="Key">The key employed to perform encryption</param>
        /// <param name="IV">Initialization vector used for encryption</param>
        /// <returns>The encrypted string that's displayable, at the expense of double in length</returns>
        public static string EncryptStringToString(string plainText, byte[] Key, byte[] IV)
        {
            return ByteArrayToHexString(EncryptStringToBytes(plainText, Key, IV));
        }

        /// <summary>
        /// Decrypts string from array of bytes.
        /// </summary>
        /// <param name="cipherText">The encrypted string that needs to be decrypted</param>
        /// <param name="Key">The key that's used to perform decryption</param>
        /// <param name="IV">Initialization vector used for decryption</param>
        /// <returns>The plain text representation of the given cipher text</returns>
        public static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments. 
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException();
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException();
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException();

            // Declare the string used to hold 
            // the decrypted text. 
            string plaintext = null;

            // Create an Aes object and a decryptor
            // with the specified key and IV. 
            using (Aes aesAlg = Aes.Create())
            {
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(Key, IV);
                //Create the streams used for decryption. 
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted string 
                            // from the stream.  
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// Decrypts string from a hex string.
        /// </summary>
        /// <param name="plainText">The hex string that needs to be decrypted</param>
        /// <param name="Key">The key that used to encrypt the plain text</param>
        /// <param name="IV">Initialization vector that should be the same as used with the key to encrypt the data</param>
        /// <returns>The plain text string</returns>
        public static string DecryptStringFromString(string plainText, byte[] Key, byte[] IV)
        {
            return DecryptStringFromBytes(HexStringToByteArray(plainText), Key, IV);
        }

        /// <summary>
        /// Helper function that converts a byte array into a hex string
        /// </summary>
        /// <param name="bytes">array of bytes to convert</param>
        /// <returns>hex string representation of array of bytes</returns>
        private static string ByteArrayToHexString(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder();
            for (int iLoop = 0; iLoop < bytes.Length; iLoop++)
            {
                builder.Append(string.Format("{0:X2}", bytes[iLoop]));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Helper function that converts a hex string to an array of bytes
        /// </summary>
        /// <param name="text">Hex string to convert</param>
        /// <returns>array of bytes</returns>
        private static byte[] HexStringToByteArray(string text)
        {
            if (text.Length % 2 != 0)
            {
                throw new ArgumentException();
            }
            if (text.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
            {
                text = text.Substring(2);
            }
            int length = text.Length / 2;
            byte[] buffer = new byte[length];
            for (int iLoop = 0; iLoop < length; iLoop++)
            {
                buffer[iLoop] = byte.Parse(text.Substring(iLoop * 2, 2), NumberStyles.HexNumber);
            }
            return buffer;
        }

        /// <summary>
        /// Computes the hash of a string using SHA algorithm
        /// </summary>
        /// <param name="input">string to hash</param>
        /// <returns>the hashed value of the string in string format</returns>
        public static string ComputeHashString(string input)
        {
            using (SHA1 hasher = System.Security.Cryptography.SHA1.Create())
            {
                var byteInput = System.Text.Encoding.Default.GetBytes(input);
                return BitConverter.ToString(hasher.ComputeHash(byteInput)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Computes the hashguid of a string using Win32 MD5 algorithm
        /// </summary>
        /// <param name="input">string to hash</param>
        /// <returns>the hashed value of the string in Guid format</returns>
        public static Guid ComputeHashGuid(string input)
        {
            Guid retVal = Guid.NewGuid();
            IntPtr phProv = (IntPtr)0;

            if (CryptAcquireContextW(ref phProv,            // handle of CSP
                                null,                       // name of key container
                                null,                       // provider
                                1,                          // type
                                0xF0000000))                // flags
            {
                IntPtr phHash = (IntPtr)0;

                if (CryptCreateHash(phProv,                 // handle of CSP 
                                    0x8003,                 // hash algorithm (CALG_MD5)
                                    (IntPtr)0,              // no key, we just want has value
                                    0,                      // must be zero
                                    ref phHash))            // address hash object handle
                {
                    byte[] byteInput = System.Text.Encoding.Default.GetBytes(input);

                    if (CryptHashData(phHash,               // handle of hash object
                                byteInput,                  // ptr to buffer that contains input data
                                (uint)byteInput.Length,    // how large is buffer
                                0))                         // flags
                    {
                        byte[] hashvalue = new byte[16];

                        // get 16-bytes of resulting hash
                        uint length = 16;

                        if (CryptGetHashParam(phHash,           // handle to hash object from which you want to get a value
                                    2,                          // get a computed hash value (HP_HASHVAL)
                                    hashvalue,                  // ptr to Buffer to store hash value
                                    ref length,                 // size of buffer
                                    0))                         // must be zero
                        {
                            retVal = new System.Guid(hashvalue);
                        }
                    }

                    CryptDestroyHash(phHash);                   // handle of a hash object
                }

                CryptReleaseContext(phProv,                     // handle of CSP obtained previously
                            0);                                 // flags
            }

            return retVal;
        }
    }
}
