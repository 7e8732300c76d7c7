// Tests of the example's command line.
using System;
using System.IO;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void UnknownSceneIsReportedAndFramesStillRun()
    {
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        int code;
        try { code = Example.Program.Main(new[] { "NoSuchScene", "--frames", "3" }); }
        finally { Console.SetOut(stdout); }
        Assert.Equal(0, code);
        Assert.Contains("no setup for scene 'NoSuchScene' yet", output.ToString());
        Assert.Contains("ran 3 frames", output.ToString());
    }
}
