using System;
using System.Globalization;
using System.Security.Cryptography;

namespace NomNom
{
    public static partial class Global
    {
        public static string GetHexSeed()
        {
            int required = (int) Math.Ceiling( Global.GetDatabase().Globals.Seeds.MaxHexLength / 2d );
            var hexBytes = new byte[required];

            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes( hexBytes );

            string hexString = string.Concat( Array.ConvertAll( hexBytes, b => b.ToString( "X2", CultureInfo.InvariantCulture ) ) );
            return $"0x{hexString}";
        }
    }
}
