// Console host of the system service stand-in (see SystemService.cs).
using System;
using System.Collections.Generic;
using System.Threading;

namespace VPNService
{
    public static class Program
    {
        /// <summary>
        /// The console's words for the messages that the service pushes to the apps unasked.
        /// </summary>
        private static readonly Dictionary<string, VPNCommands> PushCommands = new Dictionary<string, VPNCommands>
        {
            { "showicon", VPNCommands.CmdNorlalioShowicon },
            { "hideicon", VPNCommands.CmdNorlalioHideicon },
            { "info", VPNCommands.CmdNotifyVpnInfo },
            { "warning", VPNCommands.CmdNotifyVpnWarning },
            { "error", VPNCommands.CmdNotifyVpnError },
        };

        public static void Main()
        {
            SystemService service = new SystemService();
            service.Start();
            Console.WriteLine("VPNService stand-in listening on 127.0.0.1:8132.");
            Console.WriteLine("Type a connect state (name or number of EVPNConnectState) to announce it to the clients.");
            Console.WriteLine("Type showicon or hideicon, or info, warning or error and a text, to push it to the clients.");
            Console.WriteLine("Health state: 'health <file>' or 'health <name>=<value>'; rulesets: 'ruleset <CmdFwGetRulesetPolsrv or CmdFwGetRulesetPolsrvQuarantine> <file>'.");
            Console.WriteLine("'password <text>' sets the master password ('password' alone clears it); 'dhcp <addresses>' sets the access-control service addresses from DHCP.");
            Console.WriteLine("'user <name> <password>' gives a VPN user a password; 'motd <text>' sets and pushes the message of the day.");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (service.Health.Command(line))
                    continue;
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                if (words[0] == "password")
                {
                    service.MasterPassword = words.Length > 1 ? words[1] : null;
                    Console.WriteLine(words.Length > 1 ? "Master password set" : "Master password cleared");
                    continue;
                }
                if (words[0] == "dhcp")
                {
                    service.PolicyServersFromDHCP = words.Length > 1 ? words[1] : "";
                    continue;
                }
                VPNCommands push;
                if (PushCommands.TryGetValue(words[0].ToLowerInvariant(), out push))
                {
                    service.Broadcast(SystemService.Frame(new VPNIPCMessage { Command = push, StringVal = words.Length > 1 ? words[1] : "" }));
                    Console.WriteLine($"Pushed {push}");
                    continue;
                }

                if (words[0] == "user" && words.Length > 1 && words[1].Trim().Contains(" "))
                {
                    string[] account = words[1].Trim().Split(new[] { ' ' }, 2);
                    service.SetPassword(account[0], account[1].Trim());
                    continue;
                }
                if (words[0] == "motd")
                {
                    service.SetMessageOfTheDay(words.Length > 1 ? words[1].Trim() : "");
                    continue;
                }

                EVPNConnectState state;
                if (!Enum.TryParse(line.Trim(), true, out state))
                    continue;
                service.SetState(state);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
