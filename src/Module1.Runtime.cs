using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Frees a block that the growth and string functions allocated. A null pointer frees nothing.
    /// </summary>
    unsafe internal static void delete(void* _Ptr)
    {
        if (_Ptr != null)
        {
            Marshal.FreeHGlobal((IntPtr)_Ptr);
        }
    }

    /// <summary>
    /// The placement form that the append failure paths call. It frees nothing.
    /// </summary>
    unsafe internal static void delete(void* _Ptr, void* _Where)
    {
    }

    /// <summary>
    /// This layout tracks no iterators, so there is nothing to orphan.
    /// </summary>
    unsafe internal static void btl(std._Container_base0* te)
    {
    }

    /// <summary>
    /// Makes room for at least _Count more elements of _Elemsize bytes in an array whose first, last
    /// and end slots are at 0, 4 and 8. A new block grows by half the capacity, and at least to
    /// size + _Count; the elements move into it as bytes and the old block is freed.
    /// </summary>
    unsafe internal static void reserve(void* te, uint _Count, int _Elemsize)
    {
        byte* _First = *(byte**)te;
        uint _Size = (uint)((*(byte**)((byte*)te + 4) - _First) / _Elemsize);
        uint _Capacity = (uint)((*(byte**)((byte*)te + 8) - _First) / _Elemsize);
        if (_Capacity - _Size < _Count)
        {
            uint _Newcapacity = Math.Max(_Capacity + _Capacity / 2, _Size + _Count);
            byte* _Ptr = (byte*)Marshal.AllocHGlobal((int)(_Newcapacity * _Elemsize));
            Buffer.MemoryCopy(_First, _Ptr, _Newcapacity * _Elemsize, _Size * _Elemsize);
            delete(_First);
            *(byte**)te = _Ptr;
            *(byte**)((byte*)te + 4) = _Ptr + _Size * _Elemsize;
            *(byte**)((byte*)te + 8) = _Ptr + _Newcapacity * _Elemsize;
        }
    }

    unsafe internal static void arc(std.dp* te, uint _Count)
    {
        reserve(te, _Count, 4);
    }

    unsafe internal static void ard(std.dn* te, uint _Count)
    {
        reserve(te, _Count, 4);
    }

    unsafe internal static void avy(std.bh* te, uint _Count)
    {
        reserve(te, _Count, 4);
    }

    unsafe internal static void awa(std.ey* te, uint _Count)
    {
        reserve(te, _Count, 4);
    }

    /// <summary>
    /// Elements are 24-byte strings; a string's bytes move as they are.
    /// </summary>
    unsafe internal static void awl(std.bk* te, uint _Count)
    {
        reserve(te, _Count, 24);
    }

    unsafe internal static void awt(std.bh* te)
    {
        are((std.dn*)te);
    }

    unsafe internal static void awv(std.ey* te)
    {
        are((std.dn*)te);
    }

    /// <summary>
    /// Puts the string into its inline state. When _Built and the string holds a heap block, its
    /// first _Newsize characters are kept inline and the block is freed. Then the capacity is 15,
    /// the size _Newsize, and a zero follows the last character.
    /// </summary>
    unsafe internal static void ale(std.bd* te, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
    {
        if (_Built && 15u < *(uint*)((byte*)te + 20))
        {
            sbyte* _Ptr = *(sbyte**)te;
            Buffer.MemoryCopy(_Ptr, te, 16, _Newsize);
            delete(_Ptr);
        }
        *(uint*)((byte*)te + 20) = 15u;
        *(uint*)((byte*)te + 16) = _Newsize;
        *((sbyte*)te + _Newsize) = 0;
    }

    /// <summary>
    /// Assigns _Count units of _Unitsize bytes to a string with 16 inline bytes. More units than fit
    /// inline with their terminating zero go to a new heap block. The units are copied before the
    /// old block is freed, so _Ptr may point into the string itself.
    /// </summary>
    unsafe internal static void assign(void* te, void* _Ptr, uint _Count, uint _Unitsize)
    {
        uint _Inline = 16u / _Unitsize - 1u;
        byte* _Old = (_Inline < *(uint*)((byte*)te + 20)) ? *(byte**)te : null;
        byte* _New = (_Inline < _Count) ? (byte*)Marshal.AllocHGlobal((int)((_Count + 1u) * _Unitsize)) : (byte*)te;
        Buffer.MemoryCopy(_Ptr, _New, (_Count + 1u) * _Unitsize, _Count * _Unitsize);
        for (uint _Idx = 0; _Idx < _Unitsize; ++_Idx)
        {
            _New[_Count * _Unitsize + _Idx] = 0;
        }
        delete(_Old);
        if (_New != te)
        {
            *(byte**)te = _New;
        }
        *(uint*)((byte*)te + 16) = _Count;
        *(uint*)((byte*)te + 20) = Math.Max(_Inline, _Count);
    }

    /// <summary>
    /// Copy-assigns the characters of _Right, read inline or from its heap block by its capacity.
    /// </summary>
    unsafe internal static void akv(std.bd* te, std.bd* _Right)
    {
        void* _Ptr = (15u < *(uint*)((byte*)_Right + 20)) ? *(void**)_Right : _Right;
        assign(te, _Ptr, *(uint*)((byte*)_Right + 16), 1u);
    }

    unsafe internal static std.ex* azi(std.ex* te, char* _Ptr, uint _Count)
    {
        assign(te, _Ptr, _Count, 2u);
        return te;
    }

    // Stream buffer slots: read area start, next and end at 0, 4 and 8; next write position at 16.
    unsafe internal static sbyte* bts(std.fi* te)
    {
        return *(sbyte**)te;
    }

    unsafe internal static sbyte* bud(std.fi* te)
    {
        return *(sbyte**)((byte*)te + 4);
    }

    unsafe internal static sbyte* btu(std.fi* te)
    {
        return *(sbyte**)((byte*)te + 8);
    }

    unsafe internal static sbyte* buf(std.fi* te)
    {
        return *(sbyte**)((byte*)te + 16);
    }

    unsafe internal static void buc(std.fi* te, int _Off)
    {
        *(sbyte**)((byte*)te + 4) += _Off;
    }

    unsafe internal static void btv(std.fi* te, sbyte* _First, sbyte* _Next, sbyte* _Last)
    {
        *(sbyte**)te = _First;
        *(sbyte**)((byte*)te + 4) = _Next;
        *(sbyte**)((byte*)te + 8) = _Last;
    }

    /// <summary>
    /// Frees the stream's storage, the block in slot 0 of the base part, and zeroes the slot.
    /// </summary>
    unsafe internal static void avh(std.eu* te)
    {
        delete(*(void**)te);
        *(int*)te = 0;
    }

    /// <summary>
    /// Frees the base part's own block in slot 4 and zeroes the slot.
    /// </summary>
    unsafe internal static void buk(std.fj* te)
    {
        delete(*(void**)((byte*)te + 4));
        *(int*)((byte*)te + 4) = 0;
    }

    /// <summary>
    /// Destroys a tree node's value, a bd string, releasing its heap block.
    /// </summary>
    unsafe internal static void ayy(std.fw* te)
    {
        ale((std.bd*)te, true, 0u);
    }

    /// <summary>
    /// The row count of the DBCache whose address the table handle holds.
    /// </summary>
    unsafe internal static int amr(int table)
    {
        return *(int*)table;
    }

    /// <summary>
    /// The cell pointer at column and row: cells follow the 12-byte header, row after row.
    /// </summary>
    unsafe internal static void* ano(int table, uint column, uint row)
    {
        return *(void**)((byte*)table + 12 + (row * *(uint*)((byte*)table + 4) + column) * 4);
    }

    /// <summary>
    /// The cell at column of the record's current row, held at offset 8.
    /// </summary>
    unsafe internal static void* anm(DBCache* record, uint column)
    {
        return ano((int)record, column, *(uint*)((byte*)record + 8));
    }

    // ase runs atr and ats; the first commit gives nothing of their work: no caller, name or
    // comment describes it.
    unsafe internal static void atr(emissaryRT.moduleServers.ModuleServers* te)
    {
    }

    unsafe internal static void ats(emissaryRT.moduleServers.ModuleServers* te)
    {
    }
}
