using System.Management;
using System.Runtime.InteropServices;
using Xunit;

/// <summary>
/// Builds std.ev string stream buffers over stack bytes and checks the put-back and peek results
/// and the slots they move. It also checks tree freeing, stream cleanup and the GCHandle slot
/// functions on hand-built blocks.
/// </summary>
public unsafe class StreamTests
{
    // A string stream buffer over text: read area start, next and end, next write position, mode bits.
    static std.ev* StreamBuffer(sbyte* text, int next, int end, int written, int mode)
    {
        std.ev* te = ArrayTests.Zeroed<std.ev>(64);
        // btv sets read start, next and end; the next write position and the mode bits (2
        // constant, 4 no read) are then written straight into the buffer.
        Module1.btv((std.fi*)te, text, text + next, text + end);
        *(sbyte**)((byte*)te + 16) = text + written;
        *(int*)((byte*)te + 60) = mode;
        return te;
    }

    [Fact]
    public void PutBackFailsWithNothingBeforeOrAConstantMismatch()
    {
        sbyte* text = stackalloc sbyte[] { (sbyte)'a', (sbyte)'b' };
        // With next at the start of the read area there is nothing to put back, so -1 is expected.
        Assert.Equal(-1, Module1.avl(StreamBuffer(text, 0, 2, 2, 0), 'x'));
        std.ev* constant = StreamBuffer(text, 1, 2, 2, 2);
        // In constant mode, putting back a character that differs from the one before next fails
        // and leaves next where it was.
        Assert.Equal(-1, Module1.avl(constant, 'x'));
        Assert.True(Module1.bud((std.fi*)constant) == text + 1);
        Assert.Equal('a', Module1.avl(constant, 'a'));
    }

    [Fact]
    public void PutBackWritesTheCharacterOrOnlyMovesBack()
    {
        sbyte* text = stackalloc sbyte[] { (sbyte)'a', (sbyte)'b' };
        std.ev* te = StreamBuffer(text, 2, 2, 2, 0);
        Assert.Equal('x', Module1.avl(te, 'x'));
        Assert.Equal((sbyte)'x', text[1]);
        // Putting back -1 is expected to return 0 and only step next back, leaving text[0]
        // unchanged.
        Assert.Equal(0, Module1.avl(te, -1));
        Assert.True(Module1.bud((std.fi*)te) == text);
        Assert.Equal((sbyte)'a', text[0]);
    }

    [Fact]
    public void PeekReadsWidensAndStops()
    {
        sbyte* text = stackalloc sbyte[] { (sbyte)'a', -1, (sbyte)'c', (sbyte)'d' };
        Assert.Equal('a', Module1.avm(StreamBuffer(text, 0, 2, 2, 0)));
        // The byte -1 is expected to come back as 255, so characters are widened unsigned.
        Assert.Equal(255, Module1.avm(StreamBuffer(text, 1, 2, 2, 0)));

        // The read area is used up but writes reach index 4, so peek is expected to extend the
        // read end to 4 and store 4 as the high-water mark at 56.
        std.ev* te = StreamBuffer(text, 2, 2, 4, 0);
        Assert.Equal('c', Module1.avm(te));
        Assert.True(Module1.btu((std.fi*)te) == text + 4);
        Assert.True(*(sbyte**)((byte*)te + 56) == text + 4);

        // Mode bit 4 blocks reading even though written data is waiting.
        Assert.Equal(-1, Module1.avm(StreamBuffer(text, 2, 2, 4, 4)));
    }

    [Fact]
    public void TreeFreeStopsAtTheNilHead()
    {
        std.fs* head = ArrayTests.Zeroed<std.fs>(40);
        *((sbyte*)head + 13) = 1;
        std.fs*[] nodes = new std.fs*[3];
        for (int i = 0; i < 3; i++)
        {
            nodes[i] = ArrayTests.Zeroed<std.fs>(40);
            // Each node's value is a heap string, 32 characters, so freeing the nodes also has to
            // release those blocks.
            System.Buffer.MemoryCopy(ArrayTests.Bd("a node value longer than fifteen"), (byte*)nodes[i] + 16, 24, 24);
            *(std.fs**)nodes[i] = head;
            *(std.fs**)((byte*)nodes[i] + 8) = head;
        }
        *(std.fs**)nodes[1] = nodes[0];
        *(std.fs**)((byte*)nodes[1] + 8) = nodes[2];
        std.at* tree = ArrayTests.Zeroed<std.at>(8);
        *(std.fs**)tree = head;

        // The tree is freed from root nodes[1], whose children are nodes[0] and nodes[2], and each
        // child's links point back at the head.
        Module1.awg(tree, nodes[1]);
        Assert.Equal(1, *((sbyte*)head + 13));
        Assert.Equal(0, *(int*)head);
        std.fc position;
        Assert.True(*(std.fs**)Module1.awf(tree, &position) == head);
    }

    [Fact]
    public void StreamCleanupFreesAndZeroesBothBlocks()
    {
        std.eu* stream = ArrayTests.Zeroed<std.eu>(88);
        *(System.IntPtr*)((byte*)stream + 80) = Marshal.AllocHGlobal(16);
        *(System.IntPtr*)((byte*)stream + 84) = Marshal.AllocHGlobal(16);
        Module1.atx(stream);
        // One 8-byte read checks that both slots, at 80 and 84, are zero.
        Assert.Equal(0L, *(long*)((byte*)stream + 80));
    }

    [Fact]
    public void HandleSlotGivesAndFreesTheScope()
    {
        ManagementScope scope = new ManagementScope("records.txt");
        // The handle is stored as a 4-byte int, as in the 32-bit layout.
        int slot = (int)GCHandle.ToIntPtr(GCHandle.Alloc(scope));
        Assert.Same(scope, Module1.awe((fo*)&slot));
        Module1.awd((fo*)&slot);
        Assert.Equal(0, slot);
    }
}
