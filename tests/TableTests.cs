/*
 * Fills DBCache tables with Layout, hangs them at the ModuleServers offsets the functions read
 * (196 for addresses, 208 for domains, 212 for records), then checks insert positions, exact
 * lookups and compare codes.
 */
using System.Linq;
using Xunit;

public unsafe class TableTests
{
    static object[] Address(uint address)
    {
        // The address sits in column 10 of an 11-column row.
        object[] row = new object[11];
        row[10] = address;
        return row;
    }

    // A domain row: host in column 2, zone in column 3.
    static object[] Domain(string zone, string host)
    {
        return new object[] { null, null, host, zone };
    }

    [Fact]
    public void AddressTableOrdersUnsignedAndFindsTheFirstMatch()
    {
        // The rows are in ascending unsigned order and the first two are equal.
        DBCache* table = Layout.Table(Address(0x0A000001), Address(0x0A000001), Address(0xC0A80001));
        emissaryRT.moduleServers.ModuleServers* te = Layout.Servers(null, 196, table);
        // With true, the result is an insert position: 0x80000000 lands at 2, after both
        // 0x0A000001 rows, which only happens under unsigned order, and 0xC0A80002 goes at the
        // end, 3.
        Assert.Equal(0, Module1.ati(te, 0x0A000001, true));
        Assert.Equal(2, Module1.ati(te, 0x80000000, true));
        Assert.Equal(3, Module1.ati(te, 0xC0A80002, true));
        // With false, the result is an exact lookup: the first of two equal rows, 0, comes back,
        // and a missing address gives -1.
        Assert.Equal(0, Module1.ati(te, 0x0A000001, false));
        Assert.Equal(2, Module1.ati(te, 0xC0A80001, false));
        Assert.Equal(-1, Module1.ati(te, 0x80000000, false));
    }

    [Fact]
    public void AddressCompareCodes()
    {
        // Row 1 has only null cells, and the table has just two rows.
        DBCache* table = Layout.Table(Address(0xC0A80001), new object[11]);
        emissaryRT.moduleServers.ModuleServers* te = Layout.Servers(null, 196, table);
        // The expected codes are: 1 when equal, 2 when the row's address is larger, and 3 when it
        // is smaller or its cell is null; row index 2, past the end, is expected to give 2.
        Assert.Equal(2, Module1.atc(te, 2, 0x0A000001));
        Assert.Equal(3, Module1.atc(te, 1, 0x0A000001));
        Assert.Equal(2, Module1.atc(te, 0, 0x0A000001));
        Assert.Equal(1, Module1.atc(te, 0, 0xC0A80001));
        Assert.Equal(3, Module1.atc(te, 0, 0xC0A80002));
    }

    [Fact]
    public void DomainTableOrdersByZoneThenHostIgnoringCase()
    {
        // The rows are sorted by zone and then by host, ignoring case.
        DBCache* table = Layout.Table(Domain("a.com", "www"), Domain("b.com", "Mail"), Domain("b.com", "www"));
        emissaryRT.moduleServers.ModuleServers* te = Layout.Servers(null, 208, table);
        Assert.Equal(1, Module1.atl(te, "a.com", "zzz", true));
        // n falls between Mail and www in the b.com rows, so it goes at 2; an equal host, MAIL,
        // goes before its match, at 1.
        Assert.Equal(2, Module1.atl(te, "B.COM", "n", true));
        Assert.Equal(1, Module1.atl(te, "b.com", "MAIL", true));
        Assert.Equal(1, Module1.atl(te, "B.com", "mail", false));
        Assert.Equal(-1, Module1.atl(te, "c.com", "mail", false));
    }

    [Fact]
    public void RecordTableOrdersByDomainTypeAndOwnerIgnoringCase()
    {
        // The rows are sorted by domain, then record class, then owner, ignoring case.
        DBCache* table = Layout.Table(
            Layout.Record("example.com", "example.com", "MicrosoftDNS_AType"),
            Layout.Record("www.example.com", "example.com", "MicrosoftDNS_AType"),
            Layout.Record("example.com", "example.com", "MicrosoftDNS_MXType"));
        emissaryRT.moduleServers.ModuleServers* te = Layout.Servers(null, 212, table);
        // mail.example.com sorts after the owner example.com and before www in the A rows, so it
        // goes at 1.
        Assert.Equal(1, Module1.atm(te, "example.com", "MicrosoftDNS_AType", "mail.example.com", true));
        Assert.Equal(2, Module1.atm(te, "EXAMPLE.com", "MicrosoftDNS_AType", "zzz.example.com", true));
        Assert.Equal(1, Module1.atm(te, "example.com", "microsoftdns_atype", "WWW.example.com", false));
        // The MX row's owner is example.com, not www, so the lookup is expected to fail.
        Assert.Equal(-1, Module1.atm(te, "example.com", "MicrosoftDNS_MXType", "www.example.com", false));
    }

    [Fact]
    public void RecordCompareAgainstAWmiRecord()
    {
        System.Management.ManagementScope scope = RecordTests.Scope("MicrosoftDNS_AType\texample.com\texample.com\twww.example.com\t");
        System.Management.ManagementBaseObject record = RecordTests.Records(scope).Single();
        DBCache* table = Layout.Table(
            Layout.Record("a.example.com", "example.com", "MicrosoftDNS_AType"),
            Layout.Record("WWW.example.com", "example.com", "MicrosoftDNS_AType"),
            Layout.Record("a.example.com", "example.com", "MicrosoftDNS_CNAMEType"),
            Layout.Record("a.example.com", null, "MicrosoftDNS_AType"));
        emissaryRT.moduleServers.ModuleServers* te = Layout.Servers(scope, 212, table);
        // The same codes as atc: row 0's owner a. sorts before www (3), row 1 matches ignoring
        // case (1), row 2's CNAMEType class sorts after AType (2), and row 3's null domain gives
        // 3.
        Assert.Equal(3, Module1.atg(te, 0, record));
        Assert.Equal(1, Module1.atg(te, 1, record));
        Assert.Equal(2, Module1.atg(te, 2, record));
        Assert.Equal(3, Module1.atg(te, 3, record));
    }
}
