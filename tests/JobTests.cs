using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void J1_HostAMatch()
    {
        string example = typeof(Session).Assembly.Location;
        var start = new ProcessStartInfo("dotnet", $"\"{example}\" -name Alice") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(example) };
        using Process process = Process.Start(start);
        process.StandardInput.WriteLine("show");
        process.StandardInput.Close();
        string screen = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        Assert.Contains("you: Alice (client 0)", screen);
        Assert.Contains("[Start] button shown", screen);
        Assert.Contains("spells: [1:GreenFlameIcon*]", screen);
        Assert.Contains("dialog: Grandma left her house", screen);
        Assert.Contains("cursor CrosshairCursor", screen);
    }
}
