using System;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;

namespace MyCode
{
    /// <summary>
    /// RSA with the public half of the server's key pair (PKCS#1 v1.5). Jiemi recovers what the
    /// server encrypted with its private key; Jiami encrypts for the server.
    /// </summary>
    public static class Rsa
    {
        const string Modulus = "3QGuBtmv8fbFEKCq4bvNyaJoAiE+BTU1wUTK5OEmUg8in+cvL6Dim8Yj8BUPGa7cm12iyr+rL1rnPszGCCAqCkdE6GLljcGQkvjIUy6Yez3RCZQKWxp0XEjwPfd+7J9pZ9F5OfjfKEuJ5ILI80fRAG69s8bK/BrrOZaXz+AoYcwEwmwuxAYyasXRXBrIku3h5BfoOVpGtepyEnxivLHcs0xMl3W29G0bRaccW1/Jl9a35+fhlrckSMWUay27kZss5BI0EPIDOGkw3ME5StH1m+3SqM/9INqMtVvI3XT3oxXXx6Kb7eM/YdufWKUVbHs3fAZIp8YBm/iYpUCrZcUTgQ==";
        const string Exponent = "AQAB";

        static byte[] Process(bool encrypt, byte[] data)
        {
            var key = new RsaKeyParameters(false, new BigInteger(1, Convert.FromBase64String(Modulus)), new BigInteger(1, Convert.FromBase64String(Exponent)));
            var rsa = new Pkcs1Encoding(new RsaEngine());
            rsa.Init(encrypt, key);
            return rsa.ProcessBlock(data, 0, data.Length);
        }
        public static byte[] Jiemi(byte[] data) => Process(false, data);
        public static byte[] Jiami(byte[] data) => Process(true, data);
    }
}
