/*
 * Sets up zeroed native blocks and hand-laid bd strings, then checks Module1's append, free and
 * wide-string functions by reading the first, last and end slots and the string fields at their
 * byte offsets. Bd and Text follow the std.bd layout, so each string test can build its inputs and
 * read back its results without going through Module1.
 */
using System.Runtime.InteropServices;
using Xunit;

public unsafe class ArrayTests
{
    /// <summary>
    /// AllocHGlobal memory is not cleared, so zeroing is what makes a fresh array empty, with null
    /// first, last and end slots and capacity 0.
    /// </summary>
    internal static T* Zeroed<T>(int size) where T : unmanaged
    {
        byte* block = (byte*)Marshal.AllocHGlobal(size);
        for (int i = 0; i < size; i++) block[i] = 0;
        return (T*)block;
    }

    // A std.bd string laid out by hand: inline up to 15 characters, else in a heap block.
    internal static std.bd* Bd(string text)
    {
        std.bd* s = Zeroed<std.bd>(24);
        // Text longer than 15 characters goes to a heap block of length + 1 bytes so the
        // terminating zero fits; shorter text goes in the struct's 16 inline bytes.
        sbyte* chars = text.Length > 15 ? (sbyte*)Marshal.AllocHGlobal(text.Length + 1) : (sbyte*)s;
        // The loop runs up to Length inclusive so that it writes the terminating zero; each char
        // is cut to one byte.
        for (int i = 0; i <= text.Length; i++) chars[i] = i < text.Length ? (sbyte)text[i] : (sbyte)0;
        if (chars != s) *(sbyte**)s = chars;
        *(int*)((byte*)s + 16) = text.Length;
        *(int*)((byte*)s + 20) = System.Math.Max(15, text.Length);
        return s;
    }

    static string Text(std.bd* s)
    {
        // Chooses heap or inline storage by the capacity, the same way akv reads its right-hand
        // string.
        sbyte* chars = 15u < *(uint*)((byte*)s + 20) ? *(sbyte**)s : (sbyte*)s;
        // Checks that a zero sits at index size, so a string whose terminator was lost fails here.
        Assert.Equal(0, chars[*(int*)((byte*)s + 16)]);
        return new string(chars, 0, *(int*)((byte*)s + 16));
    }

    [Fact]
    public void AppendGrowsAndReadsAnElementOfItsOwnArray()
    {
        std.dp* pointers = Zeroed<std.dp>(12);
        // The pointer value is only compared, when it is read back from each slot.
        emissaryRT.Environment* environment = (emissaryRT.Environment*)0x1234;
        Module1.aqw(pointers, &environment);
        // Each later append passes a pointer to one of the array's own elements, so starting from
        // capacity 0 the append must keep that value while it moves the array to a bigger block.
        for (int i = 0; i < 9; i++) Module1.aqw(pointers, *(emissaryRT.Environment***)pointers + i);
        // Ten 4-byte elements put 40 bytes between first and last.
        Assert.Equal(40, *(int*)((byte*)pointers + 4) - *(int*)pointers);
        for (int i = 0; i < 10; i++) Assert.Equal(0x1234, (*(int**)pointers)[i]);

        std.bh* ints = Zeroed<std.bh>(12);
        int value = 7;
        Module1.auo(ints, &value);
        for (int i = 0; i < 9; i++) Module1.auo(ints, *(int**)ints + i);
        Assert.Equal(10u, Module1.aup(ints));
        for (int i = 0; i < 10; i++) Assert.Equal(7, (*(int**)ints)[i]);
    }

    [Fact]
    public void AppendCopiesShortLongAndOwnStrings()
    {
        const string Long = "a string longer than fifteen characters";
        std.bk* strings = Zeroed<std.bk>(12);
        Module1.ave(strings, Bd("short"));
        Module1.ave(strings, Bd(Long));
        // Element i + 1 is always the long heap string, so each of these appends copies a string
        // out of the block it may reallocate.
        for (int i = 0; i < 4; i++) Module1.ave(strings, (std.bd*)(*(byte**)strings + 24 + 24 * i));
        // Six elements of 24 bytes each.
        Assert.Equal(6 * 24, *(int*)((byte*)strings + 4) - *(int*)strings);
        Assert.Equal("short", Text(*(std.bd**)strings));
        for (int i = 1; i < 6; i++) Assert.Equal(Long, Text((std.bd*)(*(byte**)strings + 24 * i)));
    }

    [Fact]
    public void EmptyAndFreedArraysStayAsTheyAre()
    {
        std.bh* ints = Zeroed<std.bh>(12);
        Module1.aus(ints);
        Assert.Equal(0, *(int*)((byte*)ints + 4));

        std.dn* connections = Zeroed<std.dn>(12);
        emissaryRT.Connection* connection = null;
        Module1.aqz(connections, &connection);
        // The second call, on an array whose slots are already zero, is expected to leave all
        // three slots zero.
        Module1.are(connections);
        Module1.are(connections);
        for (int i = 0; i < 3; i++) Assert.Equal(0, ((int*)connections)[i]);

        std.ff* owner = Zeroed<std.ff>(16);
        int value = 1;
        Module1.auo((std.bh*)((byte*)owner + 4), &value);
        // The owner's int array starts at byte 4, so int slots 1 to 3 are its first, last and end
        // slots.
        Module1.avs(owner);
        for (int i = 1; i < 4; i++) Assert.Equal(0, ((int*)owner)[i]);
    }

    [Fact]
    public void WideStringTakesEmptyAndLongText()
    {
        std.ex* wide = Zeroed<std.ex>(24);
        fixed (char* empty = "")
        {
            Assert.True(Module1.aun(wide, empty) == wide);
        }
        // An empty string stays inline: size 0, capacity 7, with a zero first unit.
        Assert.Equal(0, *(int*)((byte*)wide + 16));
        Assert.Equal(7, *(int*)((byte*)wide + 20));
        Assert.Equal(0, *(char*)wide);

        fixed (char* text = "a wide string on the heap")
        {
            Module1.aun(wide, text);
        }
        // These are the numbers assign gives for 2-byte units: the inline limit is 16 / 2 - 1 = 7,
        // and 25 > 7, so the text goes to a 26-unit heap block with capacity max(7, 25) = 25.
        Assert.Equal(25, *(int*)((byte*)wide + 20));
        Assert.Equal("a wide string on the heap", new string(*(char**)wide, 0, *(int*)((byte*)wide + 16)));
        Assert.Equal(0, (*(char**)wide)[25]);
    }
}
