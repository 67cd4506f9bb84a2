// Stand-in for GSNConf.exe, GSN's configuration program, which is not part of this back end:
// it exits at once, so that GSN's wait for it and its reload of the configuration run.
static class Program
{
    static void Main()
    {
        System.Console.WriteLine("GSNConf stand-in: nothing to configure.");
    }
}
