using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using Xunit;

public unsafe class RecordTests
{
    // A WMI stand-in scope on a temporary file of instances, one a line.
    internal static ManagementScope Scope(params string[] lines)
    {
        // GetTempFileName creates the file; each line holds class, ContainerName, DomainName,
        // OwnerName and Name.
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        return new ManagementScope(path);
    }

    internal static List<ManagementBaseObject> Records(ManagementScope scope)
    {
        // Selects every instance whose class name ends in Type.
        return new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM MicrosoftDNS_ResourceRecord")).Get().Cast<ManagementBaseObject>().ToList();
    }

    [Fact]
    public void DeleteRemovesOnlyTheOwnerWithAQuoteAndABackslash()
    {
        const string Owner = @"O'Brien\x.example.com";
        // Each of the other two owners lacks one of the two characters, so the assertion below can
        // only pass if the exact owner is removed.
        ManagementScope scope = Scope(
            "MicrosoftDNS_AType\texample.com\texample.com\tOBrien\\x.example.com\t",
            "MicrosoftDNS_AType\texample.com\texample.com\t" + Owner + "\t",
            "MicrosoftDNS_AType\texample.com\texample.com\tO'Brienx.example.com\t");
        // Only column 4, the owner, is filled; setting the current row to 1 picks the quoted
        // owner.
        DBCache* record = Layout.Table(Layout.Record("www.example.com", null, null), Layout.Record(Owner, null, null));
        *(int*)((byte*)record + 8) = 1;
        // The record table is passed in directly, so the servers block's slot at 212 is left null.
        Assert.True(Module1.ata(Layout.Servers(scope, 212, null), null, record));
        Assert.Equal(new[] { @"OBrien\x.example.com", "O'Brienx.example.com" }, Records(scope).Select(r => r.GetPropertyValue("OwnerName")));
        // Once it is gone, nothing is deleted and the return is false.
        Assert.False(Module1.ata(Layout.Servers(scope, 212, null), null, record));
        Assert.Equal(2, Records(scope).Count);
    }

    [Fact]
    public void HostPartOfZoneUndottedAndDottedOwners()
    {
        ManagementScope scope = Scope(
            "MicrosoftDNS_AType\texample.com\texample.com\tEXAMPLE.com\t",
            "MicrosoftDNS_AType\texample.com\texample.com\tlocalhost\t",
            "MicrosoftDNS_AType\texample.com\tlab.example.com\thost1.lab.example.com\t");
        // The expected host parts are: empty when the owner equals the domain ignoring case, the
        // whole owner when it has no dot, and the label in front of a longer domain.
        Assert.Equal(new[] { "", "localhost", "host1" }, Records(scope).Select(r => Module1.aub(null, r)));
    }
}
