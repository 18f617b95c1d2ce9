using System.Text.RegularExpressions;

namespace NomNom
{
    /// <summary>
    /// Conversions between the voxel coordinates of a system and its four text forms. Voxel X and Z run -2047..2047,
    /// Y -127..127, the solar system index 0..4095, the planet index 0..15 and the reality (galaxy) index 0..255.
    /// <list type="bullet">
    /// <item>Portal code: 12 hex digits PSSSYYZZZXXX (planet, solar system, then Y, Z and X in two's complement of
    /// their width), one glyph per digit.</item>
    /// <item>Galactic address: the same number as "0x" hex; leading zeros may be left out.</item>
    /// <item>Universe address: the galactic address with the reality index between solar system and Y,
    /// "0x" PSSSRRYYZZZXXX, the form the save keeps for base building objects.</item>
    /// <item>Signal booster: XXXX:YYYY:ZZZZ:SSSS, four 4-digit hex parts X + 0x7FF, Y + 0x7F, Z + 0x7FF and the solar
    /// system index, so the galaxy's centre reads 07FF:007F:07FF; it holds no planet index.</item>
    /// </list>
    /// Text that is not in its form gives an address whose parts are all null. A form leaves out what it does not
    /// hold: only the universe address has a reality index, and the signal booster has no planet index.
    /// </summary>
    public static class ConvertAddress
    {
        private static readonly Regex UNIVERSE_ADDRESS = new( "^0[xX][0-9A-Fa-f]{1,14}$" );
        private static readonly Regex GALACTIC_ADDRESS = new( "^0[xX][0-9A-Fa-f]{1,12}$" );
        private static readonly Regex PORTAL_CODE = new( "^[0-9A-Fa-f]{12}$" );
        private static readonly Regex SIGNAL_BOOSTER = new( "^[0-9A-Fa-f]{4}(:[0-9A-Fa-f]{4}){3}$" );

        public static string VoxelToUniverseAddress( int realityIndex, int voxelX, int voxelY, int voxelZ, int solarSystemIndex, int planetIndex = default )
        {
            return $"0x{planetIndex & 0xF:X1}{solarSystemIndex & 0xFFF:X3}{realityIndex & 0xFF:X2}{voxelY & 0xFF:X2}{voxelZ & 0xFFF:X3}{voxelX & 0xFFF:X3}";
        }

        public static string VoxelToGalacticAddress( int voxelX, int voxelY, int voxelZ, int solarSystemIndex, int planetIndex = default )
        {
            return $"0x{VoxelToPortalCode( voxelX, voxelY, voxelZ, solarSystemIndex, planetIndex )}";
        }

        public static string VoxelToPortalCode( int voxelX, int voxelY, int voxelZ, int solarSystemIndex, int planetIndex = default )
        {
            return $"{planetIndex & 0xF:X1}{solarSystemIndex & 0xFFF:X3}{voxelY & 0xFF:X2}{voxelZ & 0xFFF:X3}{voxelX & 0xFFF:X3}";
        }

        public static string VoxelToSignalBooster( int voxelX, int voxelY, int voxelZ, int solarSystemIndex )
        {
            return $"{voxelX + 0x7FF:X4}:{voxelY + 0x7F:X4}:{voxelZ + 0x7FF:X4}:{solarSystemIndex:X4}";
        }

        public static UniverseAddress UniverseAddressToVoxel( string? universeAddress )
        {
            if (universeAddress is null || !UNIVERSE_ADDRESS.IsMatch( universeAddress ))
                return new UniverseAddress();

            var number = Convert.ToInt64( universeAddress[2..], 16 );

            // The reality index sits between the solar system and the voxels; without it the rest is a galactic address.
            return FromGalacticNumber( (number >> 40 << 32) | (number & 0xFFFFFFFF), (int)((number >> 32) & 0xFF) );
        }

        public static UniverseAddress GalacticAddressToVoxel( string? galacticAddress )
        {
            if (galacticAddress is null || !GALACTIC_ADDRESS.IsMatch( galacticAddress ))
                return new UniverseAddress();

            return FromGalacticNumber( Convert.ToInt64( galacticAddress[2..], 16 ), null );
        }

        public static UniverseAddress PortalCodeToVoxel( string? portalCode )
        {
            if (portalCode is null || !PORTAL_CODE.IsMatch( portalCode ))
                return new UniverseAddress();

            return FromGalacticNumber( Convert.ToInt64( portalCode, 16 ), null );
        }

        public static UniverseAddress SignalBoosterToVoxel( string? signalBooster )
        {
            if (signalBooster is null || !SIGNAL_BOOSTER.IsMatch( signalBooster ))
                return new UniverseAddress();

            var parts = signalBooster.Split( ':' ).Select( p => Convert.ToInt32( p, 16 ) ).ToArray();

            return new UniverseAddress
            {
                VoxelX = parts[0] - 0x7FF,
                VoxelY = parts[1] - 0x7F,
                VoxelZ = parts[2] - 0x7FF,
                SolarSystemIndex = parts[3],
            };
        }

        public static bool IsUniverseAddressValid( string? universeAddress ) => IsValid( UniverseAddressToVoxel( universeAddress ) );

        public static bool IsGalacticAddressValid( string? galacticAddress ) => IsValid( GalacticAddressToVoxel( galacticAddress ) );

        public static bool IsPortalCodeValid( string? portalCode ) => IsValid( PortalCodeToVoxel( portalCode ) );

        public static bool IsSignalBoosterValid( string? signalBooster ) => IsValid( SignalBoosterToVoxel( signalBooster ) );

        public static bool IsVoxelValid( int x, int y, int z, int solarSystemIndex )
        {
            return Math.Abs( x ) <= 0x7FF && Math.Abs( y ) <= 0x7F && Math.Abs( z ) <= 0x7FF && solarSystemIndex is >= 0 and <= 0xFFF;
        }

        private static bool IsValid( UniverseAddress address )
        {
            return address.VoxelX is int x && IsVoxelValid( x, address.VoxelY!.Value, address.VoxelZ!.Value, address.SolarSystemIndex!.Value );
        }

        /// <summary>
        /// Splits the number PSSSYYZZZXXX; the voxels are read back from two's complement of their width.
        /// </summary>
        private static UniverseAddress FromGalacticNumber( long number, int? realityIndex )
        {
            static int Signed( long value, int bits ) => (int)(value >= 1L << (bits - 1) ? value - (1L << bits) : value);

            return new UniverseAddress
            {
                RealityIndex = realityIndex,
                VoxelX = Signed( number & 0xFFF, 12 ),
                VoxelZ = Signed( (number >> 12) & 0xFFF, 12 ),
                VoxelY = Signed( (number >> 24) & 0xFF, 8 ),
                SolarSystemIndex = (int)((number >> 32) & 0xFFF),
                PlanetIndex = (int)((number >> 44) & 0xF),
            };
        }
    }

    /// <summary>
    /// A system's coordinates as read from one of the text forms; a part the form does not hold is null.
    /// </summary>
    public class UniverseAddress
    {
        public int? RealityIndex { get; init; }

        public int? VoxelX { get; init; }

        public int? VoxelY { get; init; }

        public int? VoxelZ { get; init; }

        public int? SolarSystemIndex { get; init; }

        public int? PlanetIndex { get; init; }
    }
}
