// Stand-in for the machine's black-box board: starts BlackBoxBoard on 127.0.0.1:ZENNELIX_BOARD_PORT (5555 by default)
// with the serial number from ZENNELIX_BOARD_SERIAL (123456 by default), until the process is stopped.
using System;
using System.Threading;

namespace Board
{
    public static class Program
    {
        public static void Main()
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("ZENNELIX_BOARD_PORT"), out var p) ? p : 5555;
            int serial = int.TryParse(Environment.GetEnvironmentVariable("ZENNELIX_BOARD_SERIAL"), out var s) ? s : 123456;
            var board = new BlackBoxBoard(serial) { Log = Console.Out };
            Console.WriteLine($"Board {serial} listening on 127.0.0.1:{board.Start(port)}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
