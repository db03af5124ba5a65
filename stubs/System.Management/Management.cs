// Stand-in for WMI (System.Management), a Windows host that Mono does not implement. Only the
// members that the directory agent calls are here. Each host is a folder under the folder that
// the environment variable WMI_STANDIN_HOSTS names:
//   <host>/Security.log            one event a line: EventCode, then its insertion strings, tab-separated
//   <host>/Win32_OperatingSystem   optional, one Name a line
// Connect fails for a host that has no folder. An event watcher hands each line appended after
// its creation once, as an __InstanceCreationEvent whose TargetInstance (Win32_NTLogEvent) carries
// EventCode, LogFile and InsertionStrings, if the query names its EventCode.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
  public enum ImpersonationLevel { Default, Anonymous, Identify, Impersonate, Delegate }

  public enum AuthenticationLevel { Default, None, Connect, Call, Packet, PacketIntegrity, PacketPrivacy, Unchanged }

  public enum ManagementStatus { NoError, Failed, NotFound, Timedout }

  public class ManagementException : Exception
  {
    public ManagementException(ManagementStatus errorCode, string message) : base(message)
    {
      ErrorCode = errorCode;
    }

    public ManagementStatus ErrorCode { get; private set; }
  }

  public class ConnectionOptions
  {
    public string Username { get; set; }
    public string Password { get; set; }
    public ImpersonationLevel Impersonation { get; set; }
    public AuthenticationLevel Authentication { get; set; }
    public TimeSpan Timeout { get; set; }
  }

  public class ManagementScope
  {
    public ManagementScope(string path) : this(path, new ConnectionOptions())
    {
    }

    public ManagementScope(string path, ConnectionOptions options)
    {
      Path = path;
      Options = options;
    }

    public string Path { get; private set; }
    public ConnectionOptions Options { get; private set; }

    /// <summary>
    /// The host's folder: \\host\root\cimv2 is WMI_STANDIN_HOSTS/host.
    /// </summary>
    internal string HostFolder
    {
      get
      {
        string host = Path.TrimStart('\\').Split('\\')[0];
        return System.IO.Path.Combine(Environment.GetEnvironmentVariable("WMI_STANDIN_HOSTS") ?? string.Empty, host);
      }
    }

    public bool IsConnected { get; private set; }

    public void Connect()
    {
      if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WMI_STANDIN_HOSTS")) || !Directory.Exists(HostFolder))
      {
        throw new ManagementException(ManagementStatus.Failed, "The RPC server is unavailable: " + Path);
      }
      IsConnected = true;
    }
  }

  public class PropertyData
  {
    internal PropertyData(string name, object value)
    {
      Name = name;
      Value = value;
    }

    public string Name { get; private set; }
    public object Value { get; private set; }
  }

  public class PropertyDataCollection : IEnumerable
  {
    readonly List<PropertyData> _properties = new List<PropertyData>();

    internal void Add(string name, object value)
    {
      _properties.Add(new PropertyData(name, value));
    }

    public PropertyData this[string name]
    {
      get
      {
        PropertyData property = _properties.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        if (property == null)
        {
          throw new ManagementException(ManagementStatus.NotFound, "Not found: " + name);
        }
        return property;
      }
    }

    public List<PropertyData>.Enumerator GetEnumerator()
    {
      return _properties.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public class ManagementBaseObject
  {
    internal ManagementBaseObject()
    {
      Properties = new PropertyDataCollection();
    }

    public PropertyDataCollection Properties { get; private set; }

    public object this[string propertyName]
    {
      get { return Properties[propertyName].Value; }
    }
  }

  public class ManagementObject : ManagementBaseObject
  {
  }

  public class ObjectQuery
  {
    public ObjectQuery(string queryString)
    {
      QueryString = queryString;
    }

    public string QueryString { get; private set; }
  }

  public class WqlEventQuery : ObjectQuery
  {
    public WqlEventQuery(string queryString) : base(queryString)
    {
    }
  }

  public class ManagementObjectCollection : List<ManagementObject>, IDisposable
  {
    public void Dispose()
    {
    }
  }

  public class ManagementObjectSearcher : IDisposable
  {
    readonly ManagementScope _scope;
    readonly ObjectQuery _query;

    public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
    {
      _scope = scope;
      _query = query;
    }

    /// <summary>
    /// Instances of the class the query selects from, one a line of the host's file of that name,
    /// with the selected property.
    /// </summary>
    public ManagementObjectCollection Get()
    {
      Match match = Regex.Match(_query.QueryString, @"select\s+(\w+)\s+from\s+(\w+)", RegexOptions.IgnoreCase);
      string file = Path.Combine(_scope.HostFolder, match.Groups[2].Value);
      var result = new ManagementObjectCollection();
      if (File.Exists(file))
      {
        foreach (string line in File.ReadAllLines(file).Where(l => l.Length > 0))
        {
          var instance = new ManagementObject();
          instance.Properties.Add(match.Groups[1].Value, line);
          result.Add(instance);
        }
      }
      return result;
    }

    public void Dispose()
    {
    }
  }

  public class EventWatcherOptions
  {
    public TimeSpan Timeout { get; set; } = TimeSpan.MaxValue;
  }

  public class ManagementEventWatcher : IDisposable
  {
    readonly string _log;
    readonly HashSet<string> _eventCodes;
    long _position;

    public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
    {
      Options = new EventWatcherOptions();
      _log = Path.Combine(scope.HostFolder, "Security.log");
      _eventCodes = new HashSet<string>(Regex.Matches(query.QueryString, @"EventCode\s*=\s*'(\d+)'").Cast<Match>().Select(m => m.Groups[1].Value));
      _position = File.Exists(_log) ? new FileInfo(_log).Length : 0;
    }

    public EventWatcherOptions Options { get; private set; }

    public ManagementBaseObject WaitForNextEvent()
    {
      DateTime deadline = Options.Timeout == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.Now + Options.Timeout;
      while (true)
      {
        string line = ReadLine();
        if (line != null)
        {
          string[] fields = line.TrimEnd('\r').Split('\t');
          if (_eventCodes.Contains(fields[0]))
          {
            return NewEvent(fields);
          }
          continue;
        }
        if (DateTime.Now >= deadline)
        {
          throw new ManagementException(ManagementStatus.Timedout, "Timed out");
        }
        Thread.Sleep(100);
      }
    }

    /// <summary>
    /// The next complete line after the last one handed out, or null.
    /// </summary>
    string ReadLine()
    {
      if (!File.Exists(_log))
      {
        return null;
      }
      using (var stream = new FileStream(_log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
      {
        stream.Position = _position;
        var bytes = new List<byte>();
        for (int b = stream.ReadByte(); b != -1; b = stream.ReadByte())
        {
          if (b == '\n')
          {
            _position = stream.Position;
            return Encoding.UTF8.GetString(bytes.ToArray());
          }
          bytes.Add((byte)b);
        }
        return null;
      }
    }

    static ManagementBaseObject NewEvent(string[] fields)
    {
      var logEvent = new ManagementBaseObject();
      logEvent.Properties.Add("EventCode", fields[0]);
      logEvent.Properties.Add("LogFile", "Security");
      logEvent.Properties.Add("InsertionStrings", fields.Skip(1).ToArray());
      var creation = new ManagementBaseObject();
      creation.Properties.Add("TargetInstance", logEvent);
      return creation;
    }

    public void Dispose()
    {
    }
  }
}
