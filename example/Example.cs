using System;
using SyteRio;

// Prints, for each argument, the server Id at that index where it is a number, else the Name for
// that key. Run it from its output folder: ServerCore reads Data/ServerList.xml from there.
static class Example
{
    static void Main(String[] args)
    {
        var core = new ServerCore();
        foreach (String arg in args)
            Console.WriteLine(Int16.TryParse(arg, out Int16 index) ? core[index].ToString() : core[arg]);
    }
}
