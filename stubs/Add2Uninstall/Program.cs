// Stand-in for the product's uninstaller: it removes nothing, it records the auth token it was
// started with (one line per start) in Add2Uninstall.log in the temp folder.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        File.AppendAllText(Path.Combine(Path.GetTempPath(), "Add2Uninstall.log"),
            DateTime.Now.ToString("s") + " token=" + string.Join(" ", args) + Environment.NewLine);
    }
}
