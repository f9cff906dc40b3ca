using System.Runtime.InteropServices;

// The native types that Module1 points at. Each is opaque: Module1 reads it through byte offsets,
// and its comment gives the layout. Pointer slots are 4 bytes, as in the 32-bit process.
namespace std
{
    // Array of Environment*: first, last, end slots at 0, 4, 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct dp { }

    // Array of Connection*: first, last, end slots at 0, 4, 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct dn { }

    // Array of int: first, last, end slots at 0, 4, 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct bh { }

    // Array of HINSTANCE__*: first, last, end slots at 0, 4, 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct ey { }

    // Array of 24-byte bd strings: first, last, end slots at 0, 4, 8.
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct bk { }

    // Char string: 16 inline bytes or a heap pointer at 0, size at 16, capacity at 20; inline while the capacity is 15.
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct bd { }

    // UTF-16 string: 8 inline units or a heap pointer at 0, size at 16, capacity at 20; inline while the capacity is 7.
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct ex { }

    // The arrays' empty base.
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct _Container_base0 { }

    // Stream buffer: read area start, next, end at 0, 4, 8; write area start, next, end at 12, 16, 20.
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    internal struct fi { }

    // String stream buffer: an fi at 0, high-water mark at 56, mode bits at 60 (2 constant, 4 no read).
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    internal struct ev { }

    // String stream, with its base part fj at 80.
    [StructLayout(LayoutKind.Sequential, Size = 88)]
    internal struct eu { }

    // A string stream's base part: the stream's storage block at 0, the base part's own block at 4.
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct fj { }

    // Owns one block through slot 0.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct av { }

    // Owns one block through slot 0.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct aw { }

    // An int array (bh) at 4.
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct ff { }

    // A position in an int array: one pointer slot.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct fk { }

    // A position in a tree: one pointer slot.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct fc { }

    // Tree: head node at 0, node count at 4.
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct at { }

    // Tree node: left 0, parent 4, right 8, colour 12, nil flag byte 13, value fw at 16.
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    internal struct fs { }

    // A node's value: a bd string.
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct fw { }
}

namespace emissaryRT
{
    // Only pointed at.
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct Environment { }

    // Only pointed at.
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct Connection { }

    // A module: its Connection* at 176.
    [StructLayout(LayoutKind.Sequential, Size = 180)]
    internal struct Module { }
}

namespace emissaryRT.moduleServers
{
    // A Module; the GCHandle (fo) of its ManagementScope at 184; DBCache table handles at 196, 200, 204, 208, 212.
    [StructLayout(LayoutKind.Sequential, Size = 216)]
    internal struct ModuleServers { }
}

namespace msclr.interop
{
    // Held through a GCHandle (fn); no member of it is called.
    internal sealed class marshal_context { }
}

// Only pointed at.
[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct Statement { }

// Cached result set: row count at 0, column count at 4, current row at 8, then a cell pointer per
// column, row after row. A cell is null for NULL, else it points at a 4-byte int or a zero-terminated string.
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct DBCache { }

// A Windows module handle.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HINSTANCE__ { }

// A GCHandle held as int, for a marshal_context.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct fn { }

// A GCHandle held as int, for a ManagementScope.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct fo { }
