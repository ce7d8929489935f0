using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace MyCode
{
    /// <summary>
    /// ChaCha20 (RFC 7539) with a 32-byte key. A fresh random 12-byte nonce goes in front of the
    /// cipher text, so the same text never encrypts the same way twice.
    /// </summary>
    public static class Chacha20
    {
        const int NonceSize = 12;

        static byte[] Run(byte[] key, byte[] nonce, byte[] input, int offset, byte[] output, int outOffset)
        {
            var engine = new ChaCha7539Engine();
            engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
            engine.ProcessBytes(input, offset, input.Length - offset, output, outOffset);
            return output;
        }
        public static byte[] ChaChaCyp(byte[] data, byte[] key)
        {
            byte[] nonce = Tool.RandomBytes(NonceSize);
            byte[] output = new byte[NonceSize + data.Length];
            Array.Copy(nonce, output, NonceSize);
            return Run(key, nonce, data, 0, output, NonceSize);
        }
        public static byte[] ChaChaUnCyp(byte[] data, byte[] key)
        {
            byte[] nonce = new byte[NonceSize];
            Array.Copy(data, nonce, NonceSize);
            return Run(key, nonce, data, NonceSize, new byte[data.Length - NonceSize], 0);
        }
    }
}
