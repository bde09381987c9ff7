/*
 * Drives play through the shared Module state without a window. Start resets that state by running
 * Main with no keys through StartTests.Run, then loads images and sounds and builds a sound
 * manager. It selects a level set, then feeds the intro key and RETURN, running one frame after
 * each, and can jump straight to a later level. Press sends one key and runs frames until the move
 * settles. The helpers read and write level and player fields at raw byte offsets.
 */
using System.IO;
using Xunit;

public unsafe class PlayTests
{
    static void Start(uint introKey, int set, int level = 1)
    {
        StartTests.Run("");
        Module.InitDirectDraw(null);
        Module.LoadImages();
        Module.SoundManager = Module.Construct((CSoundManager*)Module.@new((uint)sizeof(CSoundManager)), null);
        Module.LoadSounds();
        Module.menuItem = set;
        foreach (var key in new uint[] { introKey, 13 })
        {
            Module.keyboard_handler(key);
            Module.ProcessFrame();
        }
        if (level != 1)
        {
            Module.StartLevel(level);
        }
    }

    static void Press(uint key)
    {
        Module.keyboard_handler(key);
        // Frames keep running while phase is 2 and either g_bDone is unset, the level's byte at
        // offset 33 is set, or ShouldFall holds. The 400-frame cap stops a move that never settles
        // from hanging the test.
        for (var frame = 0; frame < 400 && Module.phase == 2 && (!Module.g_bDone || *(bool*)((long)Module.CurrentLevel + 33L) || Module.ShouldFall(Module.CurrentLevel)); frame++)
        {
            *(int*)((long)Module.Timer + 4L) -= 40;
            Module.ProcessFrame();
        }
    }

    static int LevelNumber => *(int*)((long)Module.CurrentLevel + 52L);

    static char Orientation => (char)Module.Orientation(Module.Player);

    /// <summary>
    /// Columns are 28 bytes, so seven ints each, and rows are 4 bytes. For example, Cell(5, 3, 1)
    /// writes 1 at offset 68 + 140 + 12 = 220.
    /// </summary>
    static void Cell(int x, int y, int value) => *(int*)((long)Module.CurrentLevel + 68L + x * 28L + y * 4L) = value;

    [Fact]
    public void SixteenRightsClimbTheLastLevelOfTheFirstSetAndTheMenuComesBack()
    {
        Start('A', 0, 3);
        for (var press = 0; press < 15; press++)
        {
            Press(39);
        }
        Assert.Equal((2, 6, 1), (Module.phase, Module.xpos, Module.ypos));
        Press(39);
        Assert.Equal(1, Module.phase);
    }

    [Fact]
    public void RollingOffAnEdgeFallsToTheFloorWithoutASound()
    {
        Start('A', 0);
        var output = new StringWriter();
        var stdout = System.Console.Out;
        System.Console.SetOut(output);
        Press(39);
        Press(39);
        Press(39);
        System.Console.SetOut(stdout);
        Assert.Equal((9, 4), (Module.xpos, Module.ypos));
        // These are the player's pixel coordinates for cell (9, 4): 92 + 38 * 9 = 434 and 107 + 38
        // * 4 = 259, at 38 pixels a cell.
        Assert.Equal((92 + 38 * 9, 107 + 38 * 4), (*(int*)((long)Module.Player + 4L), *(int*)((long)Module.Player + 8L)));
        // Splitting on the marker gives one more piece than there are occurrences, so subtracting
        // 1 counts how often sound #1 was printed.
        Assert.Equal(3, output.ToString().Split("sound: #1").Length - 1);
    }

    [Fact]
    public void FallingOutOfTheGridSolvesTheLevelAndTheNextStarts()
    {
        Start('A', 1);
        Press(39);
        Assert.Equal((2, 2), (Module.phase, LevelNumber));
        Assert.Equal((4, 5), (Module.xpos, Module.ypos));
    }

    [Fact]
    public void IAtTheIntroLetsThePanelRollThroughWallsAndOutOfTheGrid()
    {
        Start('I', 0);
        for (var press = 0; press < 4; press++)
        {
            Press(37);
        }
        Assert.Equal((2, 1, 1), (Module.xpos, Module.ypos, LevelNumber));
        for (var press = 0; press < 3; press++)
        {
            Press(37);
        }
        Assert.Equal(2, LevelNumber);
    }

    [Fact]
    public void RefusedMovesTurnThePanel()
    {
        Start('A', 1);
        Module.xpos = 5;
        Module.ypos = 2;
        Cell(5, 3, 1);
        Press(37);
        Assert.Equal('l', Orientation);
        Press(37);
        Assert.Equal('t', Orientation);
        Press(39);
        Assert.Equal('b', Orientation);
        Cell(6, 2, 1);
        Press(39);
        Assert.Equal('r', Orientation);
        Assert.Equal((5, 2, 1), (Module.xpos, Module.ypos, LevelNumber));
    }

    [Fact]
    public void NoRollPastTheGridsEdge()
    {
        Start('A', 0);
        Module.xpos = 11;
        Module.ypos = 4;
        Cell(11, 5, 1);
        Press(39);
        Assert.Equal((11, 4, 'b', 1), (Module.xpos, Module.ypos, Orientation, LevelNumber));
        Assert.True(Module.g_bInput);
    }
}
