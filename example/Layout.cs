using System.Management;
using System.Runtime.InteropServices;

// Lays out what the module's caller hands in: DBCache tables and a ModuleServers block. The tests
// build with this file too.
internal static unsafe class Layout
{
    // A DBCache of the rows: a string becomes a zero-terminated cell, a uint a 4-byte cell, null a null cell.
    internal static DBCache* Table(params object[][] rows)
    {
        int columns = rows.Length == 0 ? 0 : rows[0].Length;
        int* table = (int*)Marshal.AllocHGlobal(12 + 4 * rows.Length * columns);
        table[0] = rows.Length;
        table[1] = columns;
        table[2] = 0;
        for (int i = 0; i < rows.Length * columns; i++)
        {
            object cell = rows[i / columns][i % columns];
            table[3 + i] = cell is string text ? (int)Marshal.StringToHGlobalAnsi(text) : cell is uint address ? Cell(address) : 0;
        }
        return (DBCache*)table;
    }

    static int Cell(uint address)
    {
        int* cell = (int*)Marshal.AllocHGlobal(4);
        *cell = (int)address;
        return (int)cell;
    }

    // A row of the record table: owner in column 4, domain in 7, record class in 8.
    internal static object[] Record(string owner, string domain, string recordClass)
    {
        return new object[] { null, null, null, null, owner, null, null, domain, recordClass };
    }

    // A ModuleServers block with the scope's GCHandle at 184 and the table's handle at offset.
    internal static emissaryRT.moduleServers.ModuleServers* Servers(ManagementScope scope, int offset, DBCache* table)
    {
        byte* te = (byte*)Marshal.AllocHGlobal(216);
        *(int*)(te + 184) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(scope));
        *(int*)(te + offset) = (int)table;
        return (emissaryRT.moduleServers.ModuleServers*)te;
    }
}
