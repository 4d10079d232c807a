// Stand-in for SVV.NorStoy.EncryptionLib, the maker's own library, which is not to be had.
// Its algorithm is unknown, so this stand-in uses a scheme of its own:
//   encrypted text = Base64( UTF-8 bytes of the password, byte i XOR-ed with byte (i mod 11) of the
//                            ASCII key "SVV-NorStoy" )
// Decrypt reverses it. To make an encrypted password for a connection string
// ("EncryptedPWD=YES;...;Password=<encrypted>"), XOR the UTF-8 bytes the same way and Base64 the
// result (XOR is its own inverse). The only caller is clsDatabase.DeCipherConnString.
// A namespace and a class of the same full name cannot coexist, so the namespace is SVV.NorStoy
// and the class EncryptionLib (the call SVV.NorStoy.EncryptionLib.Decrypt(...) reads the same).
using System;
using System.Text;

namespace SVV.NorStoy
{
    public static class EncryptionLib
    {
        private const string Nøkkel = "SVV-NorStoy";

        /// <summary>
        /// Dekrypterer et passord kryptert etter ordningen øverst i fila.
        /// Tekst som ikke er gyldig Base64 gir FormatException.
        /// </summary>
        public static string Decrypt(string kryptert)
        {
            byte[] data = Convert.FromBase64String(kryptert.Trim());
            byte[] nøkkel = Encoding.ASCII.GetBytes(Nøkkel);
            for (int i = 0; i < data.Length; i++)
                data[i] ^= nøkkel[i % nøkkel.Length];
            return Encoding.UTF8.GetString(data);
        }
    }
}
