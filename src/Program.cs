using SocketAsyncServer.dormelia;
using System;
using System.Net.Sockets;

namespace SocketAsyncServer
{
    public static class Program
    {
        // Defaults for command line arguments.
        private const int DEFAULT_PORT = 7569;
        /// <summary>
        /// Command line argument 1 overrides this pool size.
        /// </summary>
        private const int DEFAULT_NUM_CONNECTIONS = 200000; // Used for determining the scope of the initialization of the pool of saea objects and possibly for upper limit of connections.  We didn't impliment logic preventing more connections than this value.
        private const int DEFAULT_BUFFER_SIZE = 32767; // This is per SAEA object, so generally it should not be too large.  It can be overridden by a message header, so should be set to the maximum size necessary for a message header.

        public static void Main(string[] args)
        {
            MesajYonetimi mesajYonetimi = new MesajYonetimi();
            // Get endpoint for the listener.
            int port = GetValue(args, 0, DEFAULT_PORT);
            // How many sockets in the pool?
            int numConnections = GetValue(args, 1, DEFAULT_NUM_CONNECTIONS);
            // Buffer size to use with each socket I/O operation.
            int bufferSize = GetValue(args, 2, DEFAULT_BUFFER_SIZE);

            // Create the listener and start it.
            // Optionally could add IP address to args and use SocketListenerSettings
            // instead of the three values.
            SocketListener listener = new SocketListener(numConnections, bufferSize, mesajYonetimi);


            // Binds to the address of the DinlemeAdresi setting.
            listener.Start(SABITLER.DinlemeAdresi, port);
            // Message processing starts after the listener is already accepting connections.
            mesajYonetimi.basla();
            // Keep the console open.
            logYonetimi.logYaz("Socket dinlemeye basladi...");
            // Reads console commands forever: "@@" followed by an IMEI selects the device to
            // follow, "##" followed by text sets the program to send.
            while (true)
            {
                try
                {
                    string str = Console.ReadLine();
                    // Closed stdin: no more commands, the server goes on running.
                    if (str == null)
                        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);



                    // A line shorter than two characters makes Substring throw; the catch below
                    // prints the message and the loop keeps reading.
                    if (str.Substring(0, 2) == "@@")
                    {
                        Console.WriteLine("Takip edilen cihaz, IMEI: " + str.Substring(2));
                        SABITLER.consolImei = str.Substring(2);
                    }
                    else if (str.Substring(0, 2) == "##")
                    {
                        Console.WriteLine("Program gonderilecek: " + str.Substring(2));
                        SABITLER.consolProgram = str.Substring(2);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }


        // Helper method to get command line argument value or return default.
        private static int GetValue(string[] args, int index, int defaultValue)
        {
            int result = 0;
            // A missing or non-numeric argument falls back to the default; any number that parses
            // is used, including zero or negatives.
            if (args.Length <= index || !int.TryParse(args[index], out result))
            {
                return defaultValue;
            }
            return result;
        }
    }
}
