// Console host of the system service stand-in (see SystemService.cs).
using System;
using System.Threading;

namespace VPNService
{
    public static class Program
    {
        public static void Main()
        {
            SystemService service = new SystemService();
            service.Start();
            Console.WriteLine("VPNService stand-in listening on 127.0.0.1:8132.");
            Console.WriteLine("Type a connect state (name or number of EVPNConnectState) to announce it to the clients.");
            Console.WriteLine("\"password <user> <password>\" gives a user a password; \"motd <text>\" sets and pushes the message of the day.");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 3 && words[0] == "password")
                {
                    service.SetPassword(words[1], words[2]);
                    continue;
                }
                if (words.Length > 0 && words[0] == "motd")
                {
                    service.SetMessageOfTheDay(line.Trim().Substring(4).Trim());
                    continue;
                }
                EVPNConnectState state;
                if (!Enum.TryParse(line.Trim(), true, out state))
                    continue;
                service.ConnectState = state;
                service.Broadcast(SystemService.Frame(new VPNIPCMessage { Command = VPNCommands.CmdStatus, Int32Val = (int)state }));
                Console.WriteLine($"Connect state is {state}");
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
