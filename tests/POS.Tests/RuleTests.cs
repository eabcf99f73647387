/*
 * Checks the shared helpers on their own, with no server: the card terminal's approval check,
 * number bounds, trailing-zero removal, blank-string handling and password encryption.
 */
using System.Globalization;

using Draveza.ClassLib;

using POS.Helpers;

namespace POS.Tests;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Only the approved answer is a success; a declined answer, one with no Amount and text that
    /// is not JSON all give false.
    /// </summary>
    [Theory]
    [InlineData("{\"ResponseCode\":\"00\",\"Status\":\"APPROVED\",\"Amount\":\"12.50\"}", true)]
    [InlineData("{\"ResponseCode\":\"05\",\"Status\":\"DECLINED\",\"Amount\":\"0.00\"}", false)]
    [InlineData("{\"ResponseCode\":\"12\",\"Status\":\"INVALID TRANSACTION\"}", false)]
    [InlineData("connection lost", false)]
    public void MadaResponseApprovesOnlyTheTerminalsApproval(string response, bool approved)
    {
        Assert.Equal(approved, MadaResponseHelper.Success(response));
    }

    [Fact]
    public void MinMaxNumberKeepsTheValueWithinItsBounds()
    {
        // 0 lies under the 0.001 minimum, so it is raised to it; 12 is cut to the 10 maximum.
        Assert.Equal(0.001m, Extensions.MinMaxNumber(0, 0.001m, decimal.MaxValue));
        Assert.Equal(10m, Extensions.MinMaxNumber(12, 0, 10));
        Assert.Equal(3m, Extensions.MinMaxNumber(3, 0, 10));
    }

    [Fact]
    public void RemoveZerosDropsTrailingZerosOnly()
    {
        Assert.Equal("12.5", 12.500m.RemoveZeros().ToString(CultureInfo.InvariantCulture));
        // Only zeros after the point are dropped, so 30.00 becomes 30, not 3.
        Assert.Equal("30", 30.00m.RemoveZeros().ToString(CultureInfo.InvariantCulture));
    }

    [Fact]
    public void CheckNullableTrimsAndTurnsBlankIntoNull()
    {
        Assert.Equal("Olaya", "  Olaya ".CheckNullable());
        Assert.Null("   ".CheckNullable());
        Assert.Null(((string)null).CheckNullable());
    }

    [Fact]
    public void SavedPasswordDecryptsBackAndIsNotStoredPlain()
    {
        // The key is set before Encrypt and Decrypt, and both calls use it.
        EncryptionHelper.SetConfigration("test key");
        var saved = EncryptionHelper.Encrypt("1234");
        Assert.NotEqual("1234", saved);
        Assert.Equal("1234", EncryptionHelper.Decrypt(saved));
    }
}
