using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

// Runs the servers module's record jobs as the module's caller would: a ModuleServers block with a
// record table and the WMI stand-in's scope on a copy of records.txt in a temporary folder.
internal static unsafe class Program
{
    static void Main()
    {
        string path = Path.Combine(Path.GetTempPath(), "records-" + Guid.NewGuid().ToString("N") + ".txt");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "records.txt"), path);
        ManagementScope scope = new ManagementScope(path);
        List<ManagementBaseObject> records = Records(scope);
        DBCache* table = Layout.Table(records.Select(r => Layout.Record(Owner(r), (string)r.GetPropertyValue("DomainName"), (string)r.GetPropertyValue("__CLASS"))).ToArray());
        emissaryRT.moduleServers.ModuleServers* te = Layout.Servers(scope, 212, table);

        Console.WriteLine("A new A record mail.example.com goes at row " + Module1.atm(te, "example.com", "MicrosoftDNS_AType", "mail.example.com", true));
        foreach (ManagementBaseObject record in records)
        {
            Console.WriteLine(Owner(record) + " has the host part '" + Module1.aub(te, record) + "'");
        }

        // The record handed in is the table's current row, at offset 8.
        *(int*)((byte*)table + 8) = 1;
        Module1.ata(te, null, table);
        Console.WriteLine("Deleted " + Owner(records[1]) + "; left:");
        foreach (ManagementBaseObject record in Records(scope))
        {
            Console.WriteLine(Owner(record));
        }
        File.Delete(path);
    }

    static List<ManagementBaseObject> Records(ManagementScope scope)
    {
        return new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM MicrosoftDNS_ResourceRecord")).Get().Cast<ManagementBaseObject>().ToList();
    }

    static string Owner(ManagementBaseObject record)
    {
        return (string)record.GetPropertyValue("OwnerName");
    }
}
