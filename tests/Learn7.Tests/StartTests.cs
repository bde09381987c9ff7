/*
 * Runs Main end to end with keys fed through standard input and checks the frame and sound lines
 * it prints. Run first resets the Module fields that tests share. It then sets the working folder,
 * so images and sounds load from there, and swaps in the key reader and an output capture.
 * Parallel runs are turned off because Console and the Module fields are shared by the whole
 * process.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class StartTests
{
    const string Intro = "frame: fill 0,0 #28";
    const string Menu = "frame: fill 220,160 #23 220,220 #24 220,280 #26";
    const string MenuSecond = "frame: fill 220,160 #22 220,220 #25 220,280 #26";
    const string MenuQuit = "frame: fill 220,160 #22 220,220 #24 220,280 #27";
    const string FirstLevel = "frame: fill 130,183 #19 168,145 #19 168,297 #19 206,183 #19 206,297 #19 244,183 #19 244,297 #19 282,183 #19 282,297 #19 320,183 #19 320,297 #19 358,183 #19 358,297 #19 396,183 #19 396,297 #19 434,297 #19 472,183 #19 472,297 #19 320,145 #3";

    public static string[] Run(string keys, string folder = null)
    {
        var output = new StringWriter();
        var stdout = Console.Out;
        Module.phase = Module.menuItem = Module.levelSet = 0;
        Module.g_Glitch = Module.g_Dratenia = false;
        Directory.SetCurrentDirectory(folder ?? AppContext.BaseDirectory);
        // Each key goes on its own line because the window's key reader takes one key a line. For
        // example, "A DOWN" becomes "A\nDOWN".
        Console.SetIn(new StringReader(keys.Replace(' ', '\n')));
        Console.SetOut(output);
        try
        {
            Assert.Equal(0, Module.Main());
        }
        finally
        {
            // Restoring output in finally keeps a failed Main assertion from leaving later tests
            // writing into this capture.
            Console.SetOut(stdout);
        }
        // Empty entries are dropped, so the newline after the last printed line adds no blank
        // element.
        return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void TheMenuHighlightsPlaysAndQuits()
    {
        Assert.Equal(new[] { Intro, Menu, "sound: #2", MenuSecond, "sound: #2", Menu, FirstLevel, Menu },
            Run("A DOWN UP RETURN ESCAPE ESCAPE"));
    }

    [Fact]
    public void TheHighlightStopsAtTheEndsAndTheLastButtonQuits()
    {
        Assert.Equal(new[] { Intro, Menu, "sound: #2", MenuSecond, "sound: #2", MenuQuit },
            Run("A UP DOWN DOWN DOWN RETURN"));
    }

    [Fact]
    public void GAtTheIntroLoadsTheGlitchImages()
    {
        var frames = Run("G");
        Assert.True(Module.g_Glitch);
        Assert.Equal(new[] { Intro, "frame: fill 220,160 #49 220,220 #50 220,280 #52" }, frames);
    }

    [Fact]
    public void MissingFilesFailWithoutACrash()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // In an empty folder Main prints no frame, yet Run still requires it to return 0.
        Assert.Empty(Run("A", folder));
        Directory.CreateDirectory(Path.Combine(folder, "images"));
        foreach (var image in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "images")))
        {
            File.Copy(image, Path.Combine(folder, "images", Path.GetFileName(image)));
        }
        File.WriteAllText(Path.Combine(folder, "noise.wav"), "RIFF, but no WAVE");
        Assert.Equal(new[] { Intro, Menu, MenuSecond }, Run("A DOWN", folder));
        var sounds = Module.Construct((CSoundManager*)Module.@new((uint)sizeof(CSoundManager)), null);
        fixed (byte* noise = "noise.wav"u8)
        {
            Assert.False(Module.Load(sounds, (sbyte*)noise));
        }
        // After the failed load, the manager's first int is still 0.
        Assert.Equal(0, *(int*)sounds);
        Directory.Delete(folder, true);
    }
}
