// Health state and firewall rulesets of the system service stand-in (see SystemService.cs). The
// client's system service evaluates the machine's health and enforces the policy server's
// rulesets; the stand-in evaluates nothing: it keeps the state and the rulesets it is given, from
// a health file or its console, and answers the health (CmdGetHealthstate*) and ruleset
// (CmdFwGetRulesetPolsrv, ..._Quarantine) commands from them.
//
// A health file holds "name=value" lines: state (EHAHealthState), actions (the decimal mask of
// health actions still required), isolation (EHAIsolationState), origin (EHAClientOrigin),
// hostname, username, sid and rule (the access-control rule that matched).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VPNService
{
    public class HealthState
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<VPNCommands, string> m_rulesets = new Dictionary<VPNCommands, string>();
        private string m_file;

        /// <summary>Reads a health file; validating reads it again.</summary>
        public void Load(string path)
        {
            lock (m_lock)
            {
                m_file = path;
                m_values.Clear();
                foreach (string line in File.ReadAllLines(path))
                    Set(line);
            }
        }

        /// <summary>Sets one "name=value" entry of the health state.</summary>
        public void Set(string entry)
        {
            int eq = entry.IndexOf('=');
            if (eq <= 0)
                return;
            lock (m_lock)
                m_values[entry.Substring(0, eq).Trim()] = entry.Substring(eq + 1).Trim();
        }

        public void SetRuleset(VPNCommands command, string text)
        {
            lock (m_lock)
                m_rulesets[command] = text;
        }

        /// <summary>
        /// Console lines "health &lt;file&gt;", "health &lt;name&gt;=&lt;value&gt;" and
        /// "ruleset &lt;CmdFwGetRulesetPolsrv or CmdFwGetRulesetPolsrvQuarantine&gt; &lt;file&gt;"; false
        /// for any other line.
        /// </summary>
        public bool Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            VPNCommands command;
            if (words.Length == 2 && words[0] == "health")
            {
                if (words[1].Contains("="))
                    Set(words[1]);
                else
                    Load(words[1]);
                Console.WriteLine($"Health state is {(EHAHealthState)Reply(VPNCommands.CmdGetHealthstateFromFile).Item1}");
                return true;
            }
            if (words.Length == 3 && words[0] == "ruleset" && Enum.TryParse(words[1], true, out command) && IsRuleset(command))
            {
                SetRuleset(command, File.ReadAllText(words[2]));
                Console.WriteLine($"Ruleset of {command} is {Reply(command).Item3}");
                return true;
            }
            return false;
        }

        private static bool IsRuleset(VPNCommands command)
        {
            return command == VPNCommands.CmdFwGetRulesetPolsrv || command == VPNCommands.CmdFwGetRulesetPolsrvQuarantine;
        }

        /// <summary>Fills the reply to a health or ruleset command.</summary>
        public void Answer(VPNIPCMessage request, VPNIPCMessage reply)
        {
            // validating evaluates again, which for the stand-in is reading its health file again
            if (request.Command == VPNCommands.CmdGetHealthstateFromDownloadFile)
                lock (m_lock)
                    if (m_file != null)
                        Load(m_file);

            Tuple<int, string, string> answer = Reply(request.Command);
            reply.Int32Val = answer.Item1;
            reply.StringVal = answer.Item2;
            reply.StringVal2 = answer.Item3;
        }

        /// <summary>
        /// The health state with the actions mask; the isolation state with the whole health
        /// state as text to parse; a ruleset's text with its hash.
        /// </summary>
        private Tuple<int, string, string> Reply(VPNCommands command)
        {
            lock (m_lock)
            {
                if (IsRuleset(command))
                {
                    string text;
                    m_rulesets.TryGetValue(command, out text);
                    text = text ?? "";
                    string hash;
                    using (SHA256 sha = SHA256.Create())
                        hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
                    return Tuple.Create(0, text, text.Length == 0 ? "" : hash);
                }
                if (command == VPNCommands.CmdGetHealthstateParseClientInfo)
                    return Tuple.Create((int)Value<EHAIsolationState>("isolation"), string.Concat(m_values.Select(v => $"{v.Key}={v.Value}\n")), "");
                string actions;
                m_values.TryGetValue("actions", out actions);
                return Tuple.Create((int)Value<EHAHealthState>("state"), actions ?? "0", "");
            }
        }

        private T Value<T>(string name) where T : struct
        {
            string text;
            T value;
            return m_values.TryGetValue(name, out text) && Enum.TryParse(text, true, out value) ? value : default(T);
        }
    }
}
