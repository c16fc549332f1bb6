/*
 * Holds one RSA key pair that is kept in a file as a CSP blob and used to sign and decrypt, while
 * encryption and verification build a short-lived provider from another party's public key.
 * InitializeCrypt must run first, since it creates the provider behind PublicKey, KeySize, Sign
 * and RSADecrypt. Public keys travel in the joined exponent and modulus form that NanoCryptation
 * produces and parses.
 */
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Principal;
using System.IO;
using System;

namespace garsaro.shared.System
{
    public class AsymmetricCryptation
    {
        /// <summary>
        /// Null until InitializeCrypt runs.
        /// </summary>
        private RSACryptoServiceProvider cryptoServiceProvider;

        /* Access the RSA public key as a base64 encoded string */
        public String PublicKey => NanoCryptation.RSAPublicKeyToString(cryptoServiceProvider.ExportParameters(false));

        public int KeySize => cryptoServiceProvider.KeySize;

        public byte[] RSAEncrypt(byte[] data, String publicKey)
        {
            var cspToSendWith = new RSACryptoServiceProvider();
            cspToSendWith.ImportParameters(publicKey.ToRSAPublicKey());
            // Passing false selects PKCS#1 v1.5 padding, the same choice RSADecrypt makes, so the
            // two calls must stay in step.
            return cspToSendWith.Encrypt(data, false);
        }
        public byte[] Sign(byte[] data)
        {
            return cryptoServiceProvider.SignData(data, new SHA1CryptoServiceProvider());
        }
        public bool Verify(byte[] data, byte[] signature, string publicKey)
        {
            var cspToVerifyWith = new RSACryptoServiceProvider();
            cspToVerifyWith.ImportParameters(publicKey.ToRSAPublicKey());
            return cspToVerifyWith.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
        }

        /// <summary>
        /// Takes the raw exponent and modulus bytes, so it skips the Base64 decoding that the
        /// string overload does.
        /// </summary>
        public bool Verify(byte[] data, byte[] signature, byte[] publicKey)
        {
            var cspToVerifyWith = new RSACryptoServiceProvider();
            cspToVerifyWith.ImportParameters(publicKey.ToRSAPublicKey());
            return cspToVerifyWith.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
        }

        public byte[] RSADecrypt(byte[] data)
        {
            return cryptoServiceProvider.Decrypt(data, false);
        }

        /* Returns true if exists, false if not and new key is generated. */
        public bool InitializeCrypt(String storageFile)
        {
            cryptoServiceProvider = new RSACryptoServiceProvider();

            if (File.Exists(storageFile))
            {
                var blob = File.ReadAllBytes(storageFile);
                cryptoServiceProvider.ImportCspBlob(blob);
                return true;
            }

            // Exporting with true includes the private key, so the file holds the whole pair and a
            // later run reloads the same key.
            File.WriteAllBytes(storageFile, cryptoServiceProvider.ExportCspBlob(true));
            return false;
        }
    }
}
