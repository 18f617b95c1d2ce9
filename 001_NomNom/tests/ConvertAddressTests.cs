/*
 * Tests ConvertAddress's four address forms (universe address, galactic address, portal code and
 * signal booster) by round trips, by fixed expected strings and by inputs that must be rejected.
 * The forms share voxel X, Y, Z and the system index but differ in whether they carry reality and
 * planet. Each form has its own validity check.
 */
using Xunit;

namespace NomNom.Tests;

public class ConvertAddressTests
{
    /// <summary>
    /// Rows are reality, X, Y, Z, system and planet, running from zero to the edges the tests
    /// accept: X and Z ±2047, Y ±127, system up to 0xFFF, planet up to 15.
    /// </summary>
    public static TheoryData<int, int, int, int, int, int> Systems => new()
    {
        { 0, 0, 0, 0, 0, 0 },
        { 3, 100, -5, -200, 0x1AB, 2 },
        { 255, -2047, 127, 2047, 0xFFF, 15 },
        { 17, 2047, -127, -2047, 1, 0 },
    };

    [Theory]
    [MemberData(nameof(Systems))]
    public void Every_form_reads_back_what_was_written_and_converts_into_the_others(int reality, int x, int y, int z, int system, int planet)
    {
        // Each form is written from the voxel values and read back.
        var universe = ConvertAddress.UniverseAddressToVoxel(ConvertAddress.VoxelToUniverseAddress(reality, x, y, z, system, planet));
        var galactic = ConvertAddress.GalacticAddressToVoxel(ConvertAddress.VoxelToGalacticAddress(x, y, z, system, planet));
        var portal = ConvertAddress.PortalCodeToVoxel(ConvertAddress.VoxelToPortalCode(x, y, z, system, planet));
        var booster = ConvertAddress.SignalBoosterToVoxel(ConvertAddress.VoxelToSignalBooster(x, y, z, system));

        foreach (var address in new[] { universe, galactic, portal, booster })
            Assert.Equal((x, y, z, system), (address.VoxelX, address.VoxelY, address.VoxelZ, address.SolarSystemIndex));

        // Only the universe address holds the reality index, and the signal booster no planet index.
        Assert.Equal((reality, planet), (universe.RealityIndex, universe.PlanetIndex));
        Assert.Equal((null, planet), (galactic.RealityIndex, galactic.PlanetIndex));
        Assert.Equal((null, planet), (portal.RealityIndex, portal.PlanetIndex));
        Assert.Equal((null, null), (booster.RealityIndex, booster.PlanetIndex));

        // A chain through every form ends where it started.
        var chained = ConvertAddress.SignalBoosterToVoxel(ConvertAddress.VoxelToSignalBooster(portal.VoxelX!.Value, portal.VoxelY!.Value, portal.VoxelZ!.Value, portal.SolarSystemIndex!.Value));
        // The booster drops the planet, so the comparison builds both universe addresses without
        // one.
        Assert.Equal(ConvertAddress.VoxelToUniverseAddress(reality, x, y, z, system), ConvertAddress.VoxelToUniverseAddress(reality, chained.VoxelX!.Value, chained.VoxelY!.Value, chained.VoxelZ!.Value, chained.SolarSystemIndex!.Value));

        Assert.True(ConvertAddress.IsUniverseAddressValid(ConvertAddress.VoxelToUniverseAddress(reality, x, y, z, system, planet)));
        Assert.True(ConvertAddress.IsGalacticAddressValid(ConvertAddress.VoxelToGalacticAddress(x, y, z, system, planet)));
        Assert.True(ConvertAddress.IsPortalCodeValid(ConvertAddress.VoxelToPortalCode(x, y, z, system, planet)));
        Assert.True(ConvertAddress.IsSignalBoosterValid(ConvertAddress.VoxelToSignalBooster(x, y, z, system)));
    }

    [Fact]
    public void The_forms_lay_out_planet_system_reality_and_voxels_in_their_places()
    {
        // X -1, Y 1, Z 2 in two's complement; the booster's parts are offset to the galaxy's centre 07FF:007F:07FF.
        Assert.Equal("412301002FFF", ConvertAddress.VoxelToPortalCode(-1, 1, 2, 0x123, 4));
        Assert.Equal("0x412301002FFF", ConvertAddress.VoxelToGalacticAddress(-1, 1, 2, 0x123, 4));
        Assert.Equal("0x41230A01002FFF", ConvertAddress.VoxelToUniverseAddress(10, -1, 1, 2, 0x123, 4));
        Assert.Equal("07FE:0080:0801:0123", ConvertAddress.VoxelToSignalBooster(-1, 1, 2, 0x123));

        // An address whose leading zeros are left out, as a save may hold one: 0 001 0A 00 001 002.
        var shortened = ConvertAddress.UniverseAddressToVoxel("0x10A00001002");
        // The eleven digits read as if padded with zeros on the left to the fourteen of a full
        // address, so the dropped zeros fall into the planet and system.
        Assert.Equal((10, 1, 0, 0, 1, 2), (shortened.RealityIndex, shortened.SolarSystemIndex, shortened.PlanetIndex, shortened.VoxelY, shortened.VoxelZ, shortened.VoxelX));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("41230100FFF")]
    [InlineData("412301002FFG")]
    [InlineData("0x412301002FFF")]
    public void A_portal_code_of_other_than_twelve_hex_digits_is_rejected(string? code)
    {
        Assert.False(ConvertAddress.IsPortalCodeValid(code));
        // A rejected code yields no voxel values rather than throwing.
        Assert.Null(ConvertAddress.PortalCodeToVoxel(code).VoxelX);
    }

    [Fact]
    public void Text_out_of_form_or_coordinates_out_of_range_are_rejected()
    {
        // Rejected in turn: no 0x prefix, fifteen digits instead of fourteen, no digits at all,
        // three parts instead of four, and dashes instead of colons.
        Assert.False(ConvertAddress.IsUniverseAddressValid("41230A01002FFF"));
        Assert.False(ConvertAddress.IsUniverseAddressValid("0x141230A01002FFF"));
        Assert.False(ConvertAddress.IsGalacticAddressValid("0x"));
        Assert.False(ConvertAddress.IsSignalBoosterValid("07FE:0080:0801"));
        Assert.False(ConvertAddress.IsSignalBoosterValid("07FE-0080-0801-0123"));

        // X 2048 (booster 0FFF) and Y -128 (portal 80) lie outside the galaxy.
        Assert.False(ConvertAddress.IsSignalBoosterValid("0FFF:0080:0801:0123"));
        Assert.False(ConvertAddress.IsPortalCodeValid("412380002FFF"));
        // A system index of 0x1000 is beyond the largest accepted, 0xFFF, while the far corner of
        // the voxel range passes.
        Assert.False(ConvertAddress.IsVoxelValid(0, 0, 0, 0x1000));
        Assert.True(ConvertAddress.IsVoxelValid(-2047, -127, 2047, 0));
    }
}
