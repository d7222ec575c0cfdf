// A stand-in for the program's MainWindow, for the tests alone: the parsers log through
// MainWindow.DumpToTextLog, and the real window is a WPF class that does not load on Linux.
// Like the real one, it writes nothing.
namespace LookAtAppVFile
{
    public class MainWindow
    {
        public static void DumpToTextLog(int level, string msg)
        {
        }
    }
}
