// Tests of the example's command line.
using System;
using System.IO;
using Xunit;

/// <summary>
/// Runs the command-line entry point in the same process and checks its exit code and printed
/// output.
/// </summary>
public class ProgramTests
{
    /// <summary>
    /// Captures everything Main prints and restores the previous writer in finally, so later tests
    /// print normally even if Main throws.
    /// </summary>
    static (int code, string output) Main(params string[] args)
    {
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try { return (Example.Program.Main(args), output.ToString()); }
        finally { Console.SetOut(stdout); }
    }

    [Fact]
    public void UnknownSceneIsReportedAndFramesStillRun()
    {
        var (code, output) = Main("NoSuchScene", "--frames", "3");
        Assert.Equal(0, code);
        Assert.Contains("no setup for scene 'NoSuchScene' yet", output);
        Assert.Contains("ran 3 frames", output);
    }

    [Fact]
    public void ChoosingQuitOnTheDesktopTitleEndsTheRun()
    {
        string input = Path.GetTempFileName();
        // Each line is a frame number, press or release, and a key. Return opens the menu, Up
        // wraps to Quit, Z chooses it, and the run stops at frame 31 of 600.
        File.WriteAllText(input, "10 press Return\n11 release Return\n20 press UpArrow\n21 release UpArrow\n30 press Z\n31 release Z\n");
        var (code, output) = Main("TitleScreen", "--frames", "600", "--input", input);
        Assert.Equal(0, code);
        Assert.Contains("the game quit\nran 31 frames", output);
    }
}
