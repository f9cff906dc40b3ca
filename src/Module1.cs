/*
 * Works on raw native memory and on the server module's DNS tables. One group appends to, counts,
 * shrinks and frees growable arrays stored as three 4-byte pointers (first, last, end of
 * capacity), and also frees tree nodes and GCHandle slots. A second group works on five tables
 * whose handles sit at byte offsets 196 to 212 of a ModuleServers object. For each table, one
 * method compares a value or a WMI object with a given row, and another finds a matching row or
 * the slot that keeps the table sorted; both use amr for the row count and ano for a cell pointer.
 * A WMI query through the ManagementScope held by the GCHandle at offset 184 deletes a DNS
 * resource record, and two stream-buffer helpers put back or peek a byte.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using emissaryRT;

internal partial class Module1
{
    /// <summary>
    /// Appends the pointer at _Val to the array at te, calling arc for one more slot when last has
    /// reached end. _Val may point into the array itself, so that case is handled apart: the
    /// element is located again by its index after the growth call.
    /// </summary>
    unsafe internal static void aqw(std.dp* te, emissaryRT.Environment** _Val)
    {
        emissaryRT.Environment*** _Myfirst = (emissaryRT.Environment***)te;
        emissaryRT.Environment*** _Mylast = (emissaryRT.Environment***)((byte*)te + 4);
        emissaryRT.Environment*** _Myend = (emissaryRT.Environment***)((byte*)te + 8);
        emissaryRT.Environment** _Left = *_Mylast;
        // True when _Val lies in [first, last), that is, it addresses a current element. Example:
        // with three elements and _Val at slot 1 this branch runs; a pointer to any other memory
        // takes the else branch.
        if (_Val < _Left && *_Myfirst <= _Val)
        {
            // The position is kept as an element count rather than as a pointer, so the copy still
            // reads the right element if arc moves the storage.
            long _Idx = _Val - *_Myfirst;

            if (_Left == *_Myend)
            {
                arc(te, 1u);
            }

            // Rebuilt from the first pointer as read after the growth call, not from _Val.
            emissaryRT.Environment** _Source = *_Myfirst + _Idx;

            // The new element goes into the first free slot, which is the current last pointer.
            emissaryRT.Environment** _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Source;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
        else
        {
            // A value outside the array is not touched by growth, so it is read through _Val
            // directly after arc.
            if (_Left == *_Myend)
            {
                arc(te, 1u);
            }

            emissaryRT.Environment** _Lpos = *_Mylast;
            if (_Lpos != null)
            {
                *_Lpos = *_Val;
            }
            *_Mylast = *_Mylast + 1;
        }
    }

    /// <summary>
    /// Forwards to are, which releases the storage of the Connection array at te.
    /// </summary>
    unsafe internal static void aqy(std.dn* te)
    {
        are(te);
    }

    /// <summary>
    /// Same append as aqw for an array of Connection pointers, growing through ard; a _Val inside
    /// [first, last) is re-read by index after growth.
    /// </summary>
    unsafe internal static void aqz(std.dn* te, emissaryRT.Connection** _Val)
    {
        emissaryRT.Connection*** _Myfirst = (emissaryRT.Connection***)te;
        emissaryRT.Connection*** _Mylast = (emissaryRT.Connection***)((byte*)te + 4);
        emissaryRT.Connection*** _Myend = (emissaryRT.Connection***)((byte*)te + 8);
        emissaryRT.Connection** _Left = *_Mylast;
        // Same aliasing test as in aqw: only a pointer into the live elements needs the
        // index-based re-read.
        if (_Val < _Left && *_Myfirst <= _Val)
        {
            long _Idx = _Val - *_Myfirst;

            if (_Left == *_Myend)
            {
                ard(te, 1u);
            }

            emissaryRT.Connection** _Source = *_Myfirst + _Idx;

            emissaryRT.Connection** _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Source;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
        else
        {
            if (_Left == *_Myend)
            {
                ard(te, 1u);
            }

            emissaryRT.Connection** _Lpos = *_Mylast;
            if (_Lpos != null)
            {
                *_Lpos = *_Val;
            }
            *_Mylast = *_Mylast + 1;
        }
    }

    unsafe internal static void arb(std.dp* te, emissaryRT.Environment** _First, emissaryRT.Environment** _Last)
    {
    }

    /// <summary>
    /// Frees the array's block only when its first pointer is non-zero, with btl running on the
    /// container before the delete. All three pointers are then reset to zero, so the array reads
    /// as empty and a second call does nothing.
    /// </summary>
    unsafe internal static void are(std.dn* te)
    {
        if (*(int*)te != 0)
        {
            btl((std._Container_base0*)te);
            delete(*(void**)te);
            *(int*)te = 0;
            *(int*)((byte*)te + 4) = 0;
            *(int*)((byte*)te + 8) = 0;
        }
    }

    /// <summary>
    /// Returns the Connection pointer stored at byte offset 176 of the module object; te itself is
    /// not checked.
    /// </summary>
    unsafe internal static emissaryRT.Connection* ark(emissaryRT.Module* te)
    {
        return *(emissaryRT.Connection**)((byte*)te + 176);
    }

    /// <summary>
    /// Runs atr and then ats on the module servers, in that order, and returns true once both have
    /// returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool ase(emissaryRT.moduleServers.ModuleServers* te, Statement* passStatement) {
        atr(te);
        ats(te);
        return true;
    }

    /// <summary>
    /// Deletes the first DNS resource record whose OwnerName equals the owner name from field 4 of
    /// passDNSRecord, and returns whether such a record was found.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool ata(emissaryRT.moduleServers.ModuleServers* te, Statement* passStatement, DBCache* passDNSRecord) {

        // anm yields a pointer to a null-terminated byte string, which is converted here into a
        // managed string.
        string ownerName = new string((sbyte*)anm(passDNSRecord, 4u));
        // Escapes the name for a quoted WQL literal. Backslashes are doubled first, so the
        // backslashes added before quotes are not doubled again. Example: a'b\c becomes a\'b\\c.
        string quotedName = ownerName.Replace("\\", "\\\\").Replace("'", "\\'");
        // The scope comes from the GCHandle slot at offset 184 via awe, so that slot must hold a
        // live handle when this runs.
        System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(Module1.awe((fo*)((byte*)te + 184)), new System.Management.ObjectQuery("SELECT * FROM MicrosoftDNS_ResourceRecord WHERE OwnerName = '" + quotedName + "'"));
        System.Management.ManagementObjectCollection results = searcher.Get();
        System.Collections.IEnumerator enumerator = results.GetEnumerator();
        // Only the first object the enumerator yields is deleted. With none, nothing is and the
        // return is false.
        bool found = enumerator.MoveNext();
        if (found)
        {
            ((System.Management.ManagementObject)enumerator.Current).Delete();
        }
        results.Dispose();
        searcher.Dispose();
        return found;
    }

    /// <summary>
    /// Compares passAddress with the unsigned value in column 10 of row passRowIndex in the table
    /// at offset 196. 2 means passAddress is lower or the row is past the end, 1 means equal, and 3
    /// means higher or the cell is missing. Example with a cell of 100: 50 gives 2, 100 gives 1,
    /// 150 gives 3.
    /// </summary>
    unsafe internal static int atc(emissaryRT.moduleServers.ModuleServers* te, int passRowIndex, uint passAddress)
    {
        if (passRowIndex >= Module1.amr(*(int*)((byte*)te + 196)))
        {
            return 2;
        }
        if (Module1.ano(*(int*)((byte*)te + 196), 10u, (uint)passRowIndex) == null)
        {
            return 3;
        }
        uint mydbNetAddress = (uint)*(int*)Module1.ano(*(int*)((byte*)te + 196), 10u, (uint)passRowIndex);
        // Both sides are uint, so an address with the top bit set, such as 0x80000000, sorts above
        // 100 rather than as a negative number.
        if (passAddress < mydbNetAddress)
        {
            return 2;
        }
        if (passAddress <= mydbNetAddress)
        {
            return 1;
        }
        return 3;
    }

    /// <summary>
    /// Same three-way comparison as atc, on the table at offset 200.
    /// </summary>
    unsafe internal static int atd(emissaryRT.moduleServers.ModuleServers* te, int passRowIndex, uint passAddress)
    {
        if (passRowIndex >= Module1.amr(*(int*)((byte*)te + 200)))
        {
            return 2;
        }
        if (Module1.ano(*(int*)((byte*)te + 200), 10u, (uint)passRowIndex) == null)
        {
            return 3;
        }
        uint mydbNetAddress = (uint)*(int*)Module1.ano(*(int*)((byte*)te + 200), 10u, (uint)passRowIndex);
        if (passAddress < mydbNetAddress)
        {
            return 2;
        }
        if (passAddress <= mydbNetAddress)
        {
            return 1;
        }
        return 3;
    }

    /// <summary>
    /// Compares the WMI object's Name with the string in column 1 of the row in the table at offset
    /// 204, by ordinal comparison ignoring case. The object is the left operand, so 2 means it
    /// sorts before the row. A row past the end gives 2 and a missing cell gives 3.
    /// </summary>
    unsafe internal static int ate(emissaryRT.moduleServers.ModuleServers* te, int passRowIndex, System.Management.ManagementBaseObject passObject)
    {
        if (passRowIndex >= Module1.amr(*(int*)((byte*)te + 204)))
        {
            return 2;
        }

        if (Module1.ano(*(int*)((byte*)te + 204), 1u, (uint)passRowIndex) == null)
        {
            return 3;
        }

        string domainName = new string((sbyte*)Module1.ano(*(int*)((byte*)te + 204), 1u, (uint)passRowIndex));
        int _Ans = string.Compare(passObject.GetPropertyValue("Name").ToString(), domainName, System.StringComparison.OrdinalIgnoreCase);
        if (_Ans < 0)
        {
            return 2;
        }
        if (_Ans <= 0)
        {
            return 1;
        }
        return 3;

    }
    /// <summary>
    /// Two-key comparison for the table at offset 208. ContainerName is compared with the zone in
    /// column 3, and only on a tie is Name compared with the host in column 2. Both cells must
    /// exist, otherwise the result is 3. Example: equal zones with names a against b gives 2.
    /// </summary>
    unsafe internal static int atf(emissaryRT.moduleServers.ModuleServers* te, int passRowIndex, System.Management.ManagementBaseObject passObject) {
        if (passRowIndex >= Module1.amr(*(int*)((byte*)te + 208))) {
            return 2;
        }
        if (Module1.ano(*(int*)((byte*)te + 208), 3u, (uint)passRowIndex) == null) {
            return 3;
        }
        if (Module1.ano(*(int*)((byte*)te + 208), 2u, (uint)passRowIndex) == null) {
            return 3;
        }
        string zoneName = new string((sbyte*)Module1.ano(*(int*)((byte*)te + 208), 3u, (uint)passRowIndex));
        int _Ans = string.Compare(passObject.GetPropertyValue("ContainerName").ToString(), zoneName, System.StringComparison.OrdinalIgnoreCase);
        if (_Ans == 0) {
            string hostName = new string((sbyte*)Module1.ano(*(int*)((byte*)te + 208), 2u, (uint)passRowIndex));
            _Ans = string.Compare(passObject.GetPropertyValue("Name").ToString(), hostName, System.StringComparison.OrdinalIgnoreCase);
        }
        if (_Ans < 0) {
            return 2;
        }
        if (_Ans <= 0) {
            return 1;
        }
        return 3;

    }
    /// <summary>
    /// Three-key comparison for the table at offset 212: DomainName against column 7, then the WMI
    /// class name __CLASS against column 8, then OwnerName against column 4. Each later key is read
    /// only when all earlier ones tie, and a missing cell in any of the three columns gives 3.
    /// </summary>
    unsafe internal static int atg(emissaryRT.moduleServers.ModuleServers* te, int passRowIndex, System.Management.ManagementBaseObject passObject) {
        if (passRowIndex >= Module1.amr(*(int*)((byte*)te + 212))) {
            return 2;
        }
        if (Module1.ano(*(int*)((byte*)te + 212), 7u, (uint)passRowIndex) == null) {
            return 3;
        }
        if (Module1.ano(*(int*)((byte*)te + 212), 8u, (uint)passRowIndex) == null) {
            return 3;
        }
        if (Module1.ano(*(int*)((byte*)te + 212), 4u, (uint)passRowIndex) == null) {
            return 3;
        }
        string domainName = new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 7u, (uint)passRowIndex));
        int _Ans = string.Compare(passObject.GetPropertyValue("DomainName").ToString(), domainName, System.StringComparison.OrdinalIgnoreCase);
        if (_Ans == 0) {
            string recordClass = new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 8u, (uint)passRowIndex));
            _Ans = string.Compare(passObject.GetPropertyValue("__CLASS").ToString(), recordClass, System.StringComparison.OrdinalIgnoreCase);
            if (_Ans == 0) {
                string ownerName = new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 4u, (uint)passRowIndex));
                _Ans = string.Compare(passObject.GetPropertyValue("OwnerName").ToString(), ownerName, System.StringComparison.OrdinalIgnoreCase);
            }
        }
        if (_Ans < 0) {
            return 2;
        }
        if (_Ans <= 0) {
            return 1;
        }
        return 3;

    }

    /// <summary>
    /// Searches column 10 of the table at offset 196. With passInsert it returns the first row
    /// whose value is at least passAddress, which is where an insert keeps ascending order, or the
    /// row count when every value is lower. Otherwise it returns the row holding exactly
    /// passAddress, or -1. Example with 10, 20, 30: inserting 20 gives 1, 25 gives 2, 40 gives 3,
    /// and looking up 25 gives -1.
    /// </summary>
    unsafe internal static int ati(emissaryRT.moduleServers.ModuleServers* te, uint passAddress, [MarshalAs(UnmanagedType.U1)] bool passInsert) {
        int row;
        if (passInsert)
        {

            // A linear scan that stops at the first value not below passAddress, so the result is
            // an ordered position only if the column is already sorted ascending as unsigned
            // values.
            for (row = 0; row < Module1.amr(*(int*)((byte*)te + 196)); ++row)
            {
                if (passAddress <= (uint)*(int*)Module1.ano(*(int*)((byte*)te + 196), 10u, (uint)row))
                {
                    break;
                }
            }

            return row;
        }

        for (row = 0; row < Module1.amr(*(int*)((byte*)te + 196)); ++row)
        {
            // Compared as int, which matches exactly when the bit pattern equals that of the uint
            // passAddress.
            if (*(int*)Module1.ano(*(int*)((byte*)te + 196), 10u, (uint)row) == (int)passAddress)
            {
                break;
            }
        }

        // row reaches the row count only when the loop ran to the end without a match.
        if (Module1.amr(*(int*)((byte*)te + 196)) <= row)
        {
            return -1;
        }
        else
        {
            return row;
        }
    }

    /// <summary>
    /// Same insert-position or exact-match search as ati, on column 10 of the table at offset 200.
    /// </summary>
    unsafe internal static int atj(emissaryRT.moduleServers.ModuleServers* te, uint passAddress, [MarshalAs(UnmanagedType.U1)] bool passInsert)
    {
        int row;
        if (passInsert)
        {

            for (row = 0; row < Module1.amr(*(int*)((byte*)te + 200)); ++row)
            {
                if (passAddress <= (uint)*(int*)Module1.ano(*(int*)((byte*)te + 200), 10u, (uint)row))
                {
                    break;
                }
            }

            return row;
        }

        for (row = 0; row < Module1.amr(*(int*)((byte*)te + 200)); ++row)
        {
            if (*(int*)Module1.ano(*(int*)((byte*)te + 200), 10u, (uint)row) == (int)passAddress)
            {
                break;
            }
        }

        if (Module1.amr(*(int*)((byte*)te + 200)) <= row)
        {
            return -1;
        }
        else
        {
            return row;
        }
    }

    /// <summary>
    /// Searches column 1 of the table at offset 204 by ordinal comparison ignoring case. Insert
    /// mode returns the first row whose name is not below passName, or the row count if there is
    /// none; lookup mode returns the first equal row or -1. Example with rows alpha, delta:
    /// inserting Beta gives 1, and looking up DELTA gives 1.
    /// </summary>
    unsafe internal static int atk(emissaryRT.moduleServers.ModuleServers* te, string passName, [MarshalAs(UnmanagedType.U1)] bool passInsert)
    {
        int row;
        if (passInsert)
        {

            for (row = 0; row < Module1.amr(*(int*)((byte*)te + 204)); ++row)
            {
                if (string.Compare(passName, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 204), 1u, (uint)row)), System.StringComparison.OrdinalIgnoreCase) <= 0)
                {
                    break;
                }
            }

            return row;
        }

        for (row = 0; row < Module1.amr(*(int*)((byte*)te + 204)); ++row)
        {
            if (string.Compare(passName, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 204), 1u, (uint)row)), System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                break;
            }
        }

        if (Module1.amr(*(int*)((byte*)te + 204)) <= row)
        {
            return -1;
        }
        else
        {
            return row;
        }
    }

    /// <summary>
    /// Position search on the table at offset 208, ordered by zone in column 3 and then by name in
    /// column 2.
    /// </summary>
    unsafe internal static int atl(emissaryRT.moduleServers.ModuleServers* te, string passZone, string passName, [MarshalAs(UnmanagedType.U1)] bool passInsert)
    {
        int row, _Ans;
        if (passInsert)
        {

            for (row = 0; row < Module1.amr(*(int*)((byte*)te + 208)); ++row)
            {
                // A row with a smaller zone is skipped. A larger zone ends the scan at once, which
                // relies on every later row having a zone at least as large.
                _Ans = string.Compare(passZone, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 208), 3u, (uint)row)), System.StringComparison.OrdinalIgnoreCase);

                if (_Ans < 0)
                {
                    break;
                }

                if (_Ans == 0)
                {
                    // Within the same zone the name decides, and the scan stops at the first name
                    // not below passName. Example: rows (z1,b),(z2,a) and input (z1,c). Row 0 ties
                    // on zone but b is below c, then row 1 has z2 above z1, so 1 is returned.
                    _Ans = string.Compare(passName, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 208), 2u, (uint)row)), System.StringComparison.OrdinalIgnoreCase);

                    if (_Ans <= 0)
                    {
                        break;
                    }
                }

            }

            return row;
        }

        // Lookup needs both keys equal; a matching zone with another name keeps the scan going.
        for (row = 0; row < Module1.amr(*(int*)((byte*)te + 208)); ++row)
        {
            if (string.Compare(passZone, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 208), 3u, (uint)row)), System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (string.Compare(passName, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 208), 2u, (uint)row)), System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }
            }
        }

        if (Module1.amr(*(int*)((byte*)te + 208)) <= row)
        {
            return -1;
        }
        else
        {
            return row;
        }
    }

    /// <summary>
    /// Same ordered search on the table at offset 212, with three keys: domain in column 7, type in
    /// column 8, then FQDN in column 4. Each key is consulted only when the ones before it tie.
    /// </summary>
    unsafe internal static int atm(emissaryRT.moduleServers.ModuleServers* te, string passDomain, string passType, string passFQDN, [MarshalAs(UnmanagedType.U1)] bool passInsert)
    {
        int row, _Ans;
        if (passInsert)
        {

            for (row = 0; row < Module1.amr(*(int*)((byte*)te + 212)); ++row)
            {
                _Ans = string.Compare(passDomain, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 7u, (uint)row)), System.StringComparison.OrdinalIgnoreCase);

                if (_Ans < 0)
                {
                    break;
                }

                if (_Ans == 0)
                {
                    _Ans = string.Compare(passType, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 8u, (uint)row)), System.StringComparison.OrdinalIgnoreCase);

                    // Within the same domain, a smaller type stops the scan and a larger one moves
                    // on to the next row.
                    if (_Ans < 0)
                    {
                        break;
                    }

                    if (_Ans == 0)
                    {
                        _Ans = string.Compare(passFQDN, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 4u, (uint)row)), System.StringComparison.OrdinalIgnoreCase);

                        if (_Ans <= 0)
                        {
                            break;
                        }
                    }
                }

            }

            return row;
        }

        // Lookup returns the first row matching all three keys, or -1 when none does.
        for (row = 0; row < Module1.amr(*(int*)((byte*)te + 212)); ++row)
        {
            if (string.Compare(passDomain, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 7u, (uint)row)), System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (string.Compare(passType, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 8u, (uint)row)), System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (string.Compare(passFQDN, new string((sbyte*)Module1.ano(*(int*)((byte*)te + 212), 4u, (uint)row)), System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        break;
                    }
                }
            }
        }

        if (Module1.amr(*(int*)((byte*)te + 212)) <= row)
        {
            return -1;
        }
        else
        {
            return row;
        }
    }

    /// <summary>
    /// Runs avh and then buk, in that order, on the sub-object at byte offset 80 of te.
    /// </summary>
    unsafe internal static void atx(std.eu* te) {

        std.eu* _Base = (std.eu*)((byte*)te + 80);
        avh(_Base);
        buk((std.fj*)_Base);
    }

    unsafe internal static string aub(emissaryRT.moduleServers.ModuleServers* te, System.Management.ManagementBaseObject passRecord) {
        if (string.Compare(passRecord.GetPropertyValue("ContainerName").ToString(), passRecord.GetPropertyValue("OwnerName").ToString(), System.StringComparison.OrdinalIgnoreCase) == 0)
        {
            return "";
        }
        else
        {
            if (passRecord.GetPropertyValue("OwnerName").ToString().IndexOf(".")==-1)
            {
                return passRecord.GetPropertyValue("OwnerName").ToString();
            }
            else
            {
                return passRecord.GetPropertyValue("OwnerName").ToString().Substring(0, passRecord.GetPropertyValue("OwnerName").ToString().IndexOf("."));
            }

        }
    }

    /// <summary>
    /// Counts the UTF-16 code units up to the terminating zero and passes the pointer and that
    /// count, which excludes the terminator, to azi. Example: "ab" gives 2, and an empty string
    /// gives 0 without any scan.
    /// </summary>
    unsafe internal static std.ex* aun(std.ex* te, char* _Ptr)
    {
        char* _Eptr;
        uint _Count;
        if (*_Ptr == 0)
        {
            _Count = 0;
        }
        else
        {
            _Eptr = _Ptr;
            // The first unit is already known to be non-zero, so the scan starts checking one past
            // it.
            do
            {
                _Eptr++;
            }
            while (*_Eptr != 0);
            _Count = (uint)(_Eptr - _Ptr);
        }
        return azi(te, _Ptr, _Count);
    }

    /// <summary>
    /// Appends an int to the array at te, growing through avy when it is full. A _Val pointing into
    /// the array is re-read by index after growth, as in aqw.
    /// </summary>
    unsafe internal static void auo(std.bh* te, int* _Val)
    {
        int** _Myfirst = (int**)te;
        int** _Mylast = (int**)((byte*)te + 4);
        int** _Myend = (int**)((byte*)te + 8);
        int* _Left = *_Mylast;
        if (_Val < _Left && *_Myfirst <= _Val)
        {
            long _Idx = _Val - *_Myfirst;

            if (_Left == *_Myend)
            {
                avy(te, 1u);
            }

            int* _Source = *_Myfirst + _Idx;

            int* _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Source;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
        else
        {
            if (_Left == *_Myend)
            {
                avy(te, 1u);
            }

            int* _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Val;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
    }

    /// <summary>
    /// Element count: the byte distance from first to last, divided by 4 for 4-byte ints. The shift
    /// binds looser than the subtraction, so the difference is taken first. Example: 12 bytes apart
    /// gives 3.
    /// </summary>
    unsafe internal static uint aup(std.bh* te)
    {
        return (uint)(*(int*)((byte*)te + 4) - *(int*)te >> 2);
    }

    /// <summary>
    /// Same append as auo; in the outside-the-array case the value is written without a try block.
    /// </summary>
    unsafe internal static void bvz(std.bh* te, int* _Val)
    {
        int** _Myfirst = (int**)te;
        int** _Mylast = (int**)((byte*)te + 4);
        int** _Myend = (int**)((byte*)te + 8);
        int* _Left = *_Mylast;
        if (_Val < _Left && *_Myfirst <= _Val)
        {
            long _Idx = _Val - *_Myfirst;

            if (_Left == *_Myend)
            {
                avy(te, 1u);
            }

            int* _Source = *_Myfirst + _Idx;

            int* _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Source;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
        else
        {
            if (_Left == *_Myend)
            {
                avy(te, 1u);
            }

            int* _Lpos = *_Mylast;
            if (_Lpos != null)
            {
                *_Lpos = *_Val;
            }
            *_Mylast = *_Mylast + 1;
        }
    }

    /// <summary>
    /// Drops the last int by moving the last pointer back 4 bytes. An empty array, where first
    /// equals last, is left unchanged, and no element cleanup runs.
    /// </summary>
    unsafe internal static void aus(std.bh* te)
    {
        int _Tlast = *(int*)((byte*)te + 4);
        if (*(int*)te != _Tlast)
        {
            *(int*)((byte*)te + 4) = _Tlast - 4;
        }

    }

    /// <summary>
    /// Appends a module-handle pointer to the array, growing through awa, with the same in-array
    /// handling as aqw.
    /// </summary>
    unsafe internal static void aut(std.ey* te, HINSTANCE__** _Val)
    {
        HINSTANCE__*** _Myfirst = (HINSTANCE__***)te;
        HINSTANCE__*** _Mylast = (HINSTANCE__***)((byte*)te + 4);
        HINSTANCE__*** _Myend = (HINSTANCE__***)((byte*)te + 8);
        HINSTANCE__** _Left = *_Mylast;
        if (_Val < _Left && *_Myfirst <= _Val)
        {
            long _Idx = _Val - *_Myfirst;

            if (_Left == *_Myend)
            {
                awa(te, 1u);
            }

            HINSTANCE__** _Source = *_Myfirst + _Idx;

            HINSTANCE__** _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Source;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
        else
        {
            if (_Left == *_Myend)
            {
                awa(te, 1u);
            }

            HINSTANCE__** _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Val;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
    }

    /// <summary>
    /// Number of handle pointers: the byte span from first to last, divided by the 4-byte pointer
    /// size.
    /// </summary>
    unsafe internal static uint auu(std.ey* te)
    {
        return (uint)(*(int*)((byte*)te + 4) - *(int*)te >> 2);
    }

    /// <summary>
    /// Same append as aut; in the outside-the-array case the pointer is written without a try
    /// block.
    /// </summary>
    unsafe internal static void bwa(std.ey* te, HINSTANCE__** _Val)
    {
        HINSTANCE__*** _Myfirst = (HINSTANCE__***)te;
        HINSTANCE__*** _Mylast = (HINSTANCE__***)((byte*)te + 4);
        HINSTANCE__*** _Myend = (HINSTANCE__***)((byte*)te + 8);
        HINSTANCE__** _Left = *_Mylast;
        if (_Val < _Left && *_Myfirst <= _Val)
        {
            long _Idx = _Val - *_Myfirst;

            if (_Left == *_Myend)
            {
                awa(te, 1u);
            }

            HINSTANCE__** _Source = *_Myfirst + _Idx;

            HINSTANCE__** _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *_Lpos = *_Source;
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = *_Mylast + 1;
        }
        else
        {
            if (_Left == *_Myend)
            {
                awa(te, 1u);
            }

            HINSTANCE__** _Lpos = *_Mylast;
            if (_Lpos != null)
            {
                *_Lpos = *_Val;
            }
            *_Mylast = *_Mylast + 1;
        }
    }

    /// <summary>
    /// Appends a copy of the 24-byte element at _Val, growing through awl when full. Positions are
    /// byte offsets divided by 24; for example, _Val 72 bytes past first is element 3.
    /// </summary>
    unsafe internal static void ave(std.bk* te, std.bd* _Val)
    {
        std.bd** _Myfirst = (std.bd**)te;
        std.bd** _Mylast = (std.bd**)((byte*)te + 4);
        std.bd** _Myend = (std.bd**)((byte*)te + 8);
        std.bd* _Left = *_Mylast;
        if (_Val < _Left && *_Myfirst <= _Val)
        {
            long _Idx = ((byte*)_Val - (byte*)*_Myfirst) / 24;

            if (_Left == *_Myend)
            {
                awl(te, 1u);
            }

            std.bd* _Source = (std.bd*)((byte*)*_Myfirst + _Idx * 24);

            std.bd* _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                // The slot past the last element holds no object yet, so its words at 16 and 20
                // are zeroed and ale runs on it before akv copies _Source into it.
                if (_Lpos != null)
                {
                    *(int*)((byte*)_Lpos + 16) = 0;
                    *(int*)((byte*)_Lpos + 20) = 0;
                    ale(_Lpos, false, 0u);
                    akv(_Lpos, _Source);
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = (std.bd*)((byte*)*_Mylast + 24);
        }
        else
        {
            if (_Left == *_Myend)
            {
                awl(te, 1u);
            }

            std.bd* _Lpos = *_Mylast;

            bool ok = false;
            try
            {
                if (_Lpos != null)
                {
                    *(int*)((byte*)_Lpos + 16) = 0;
                    *(int*)((byte*)_Lpos + 20) = 0;
                    ale(_Lpos, false, 0u);
                    akv(_Lpos, _Val);
                }

                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    delete(_Lpos, _Lpos);
                }
            }

            *_Mylast = (std.bd*)((byte*)*_Mylast + 24);
        }
    }

    /// <summary>
    /// Puts _Meta back one position before the pointer from bud, which must be non-null and past
    /// the one from bts, otherwise -1. If bit 2 of the flags at offset 60 is set, a value differing
    /// from the byte already there is refused with -1. A _Meta of -1 steps back without writing and
    /// returns 0; any other value is written and returned.
    /// </summary>
    unsafe internal static int avl(std.ev* te, int _Meta)
    {
        if (bud((std.fi*)te) != null && bud((std.fi*)te) > bts((std.fi*)te))
        {
            if (-1 != _Meta)
            {
                sbyte* previous = bud((std.fi*)te) - 1;
                // _Meta is narrowed to a signed byte, so 0xE9 and -23 count as the same character.
                if ((sbyte)_Meta != *previous && (*(int*)((byte*)te + 60) & 2) != 0)
                {
                    return -1;
                }
            }

            buc((std.fi*)te, -1);
            if (-1 != _Meta)
            {
                *bud((std.fi*)te) = (sbyte)_Meta;
            }
            return (_Meta == -1) ? 0 : _Meta;
        }
        return -1;
    }

    /// <summary>
    /// Returns the byte at the pointer from bud as 0 to 255 without advancing it, or -1 when there
    /// is nothing to read. When that pointer has reached the one from btu, unless bit 4 of the
    /// flags at offset 60 is set, the bound is widened and btv resets the pointers so the byte can
    /// still be read.
    /// </summary>
    unsafe internal static int avm(std.ev* te)
    {
        if (bud((std.fi*)te) == null)
        {
            return -1;
        }

        if (bud((std.fi*)te) < btu((std.fi*)te))
        {
            // The byte cast keeps 0xFF as 255, so it cannot be confused with the -1 end value.
            return (byte)*bud((std.fi*)te);
        }

        if ((*(int*)((byte*)te + 60) & 4) == 0 && buf((std.fi*)te) != null)
        {
            sbyte** _Seekhigh = (sbyte**)((byte*)te + 56);

            if (buf((std.fi*)te) > bud((std.fi*)te) || *_Seekhigh > bud((std.fi*)te))
            {
                // The mark at offset 56 is only ever raised to the pointer from buf, never
                // lowered, and becomes the new bound passed to btv.
                if (*_Seekhigh < buf((std.fi*)te))
                {
                    *_Seekhigh = buf((std.fi*)te);
                }

                btv((std.fi*)te, bts((std.fi*)te), bud((std.fi*)te), *_Seekhigh);
                return (byte)*bud((std.fi*)te);
            }
        }
        return -1;
    }

    /// <summary>
    /// Deletes the block whose pointer is stored at offset 0 of te.
    /// </summary>
    unsafe internal static void avr(std.av* te)
    {
        delete(*(void**)te);
    }

    /// <summary>
    /// Passes the array at byte offset 4 of te to awt.
    /// </summary>
    unsafe internal static void avs(std.ff* te)
    {
        awt((std.bh*)((byte*)te + 4));
    }

    /// <summary>
    /// Deletes the block whose pointer is stored at offset 0 of te.
    /// </summary>
    unsafe internal static void avt(std.aw* te)
    {
        delete(*(void**)te);
    }

    unsafe internal static void avw(std.bh* te)
    {
        awt(te);
    }

    /// <summary>
    /// Writes the array's last pointer, one past the final element, into _Result and returns
    /// _Result.
    /// </summary>
    unsafe internal static std.fk* avx(std.bh* te, std.fk* _Result)
    {
        *(int*)_Result = *(int*)((byte*)te + 4);
        return _Result;
    }

    unsafe internal static void avz(std.ey* te)
    {
        awv(te);
    }

    /// <summary>
    /// Frees the GCHandle kept as a 4-byte value at te and zeroes the slot so that it no longer
    /// names the freed handle. Neither awb nor awc may run on the slot again until a new handle is
    /// stored in it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void awb(fn* te)
    {
        GCHandle gch = (GCHandle)new IntPtr(*(int*)te);
        gch.Free();
        *(int*)te = 0;
    }

    /// <summary>
    /// Returns the marshal_context that the GCHandle at te keeps reachable; the slot must not have
    /// been cleared by awb.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static msclr.interop.marshal_context awc(fn* te)
    {
        GCHandle gch = (GCHandle)new IntPtr(*(int*)te);
        return (msclr.interop.marshal_context)gch.Target;
    }

    /// <summary>
    /// Same release as awb, for the slot whose handle awe reads as a ManagementScope.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void awd(fo* te)
    {
        GCHandle gch = (GCHandle)new IntPtr(*(int*)te);
        gch.Free();
        *(int*)te = 0;
    }

    /// <summary>
    /// Returns the ManagementScope held by the GCHandle at te; ata reads the scope at offset 184 of
    /// the module servers through this method.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static System.Management.ManagementScope awe(fo* te)
    {
        GCHandle gch = (GCHandle)new IntPtr(*(int*)te);
        return (System.Management.ManagementScope)gch.Target;
    }

    /// <summary>
    /// Writes the first pointer stored in te into _Result and returns _Result.
    /// </summary>
    unsafe internal static std.fc* awf(std.at* te, std.fc* _Result)
    {
        *(int*)_Result = *(int*)te;
        return _Result;
    }

    /// <summary>
    /// Frees a tree starting at _Rootnode. A node whose byte at offset 13 is non-zero ends the
    /// walk, and that node is not freed. For each other node, the subtree at offset 8 is freed by
    /// recursion, ayy runs on the value at offset 16, the node is deleted, and the loop goes on
    /// with the child at offset 0.
    /// </summary>
    unsafe internal static void awg(std.at* te, std.fs* _Rootnode)
    {
        std.fs* _Pnext;
        for (; *((sbyte*)_Rootnode + 13) == 0; _Rootnode = _Pnext)
        {
            awg(te, *(std.fs**)((byte*)_Rootnode + 8));
            // Read before the delete, because the node's memory must not be read once it is freed.
            _Pnext = *(std.fs**)_Rootnode;
            ayy((std.fw*)((byte*)_Rootnode + 16));
            delete(_Rootnode);
        }
    }
}
