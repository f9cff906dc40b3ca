// Stand-in for System.Management on the WMI provider of a Windows DNS server (root\MicrosoftDNS),
// which can't be had here, and whose Mono assembly throws NotImplementedException. It keeps the
// server's instances in the text file that the scope's path names, one a line, tab-separated:
// class, ContainerName, DomainName, OwnerName, Name. Only the members the project calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementScope
    {
        internal readonly string path;

        public ManagementScope(string path) { this.path = path; }
    }

    public class ObjectQuery
    {
        internal readonly string query;

        public ObjectQuery(string query) { this.query = query; }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        static readonly Regex Wql = new Regex(@"^SELECT \* FROM (\w+)(?: WHERE (\w+) = '((?:[^'\\]|\\.)*)')?$", RegexOptions.IgnoreCase);
        readonly ManagementScope scope;
        readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { this.scope = scope; this.query = query; }

        // Evaluates the query on the file: a class (MicrosoftDNS_ResourceRecord takes every record
        // class, whose names end in Type), and an optional property equal to a quoted literal.
        public ManagementObjectCollection Get()
        {
            Match m = Wql.Match(query.query);
            if (!m.Success) throw new ArgumentException("Invalid query: " + query.query);
            string cls = m.Groups[1].Value, literal = Regex.Replace(m.Groups[3].Value, @"\\(.)", "$1");
            bool anyRecord = cls.Equals("MicrosoftDNS_ResourceRecord", StringComparison.OrdinalIgnoreCase);
            return new ManagementObjectCollection(File.ReadAllLines(scope.path)
                .Select(line => new ManagementObject(scope.path, line))
                .Where(o => (cls.Equals(o.className, StringComparison.OrdinalIgnoreCase) || anyRecord && o.className.EndsWith("Type"))
                    && (!m.Groups[2].Success || literal.Equals(o.GetPropertyValue(m.Groups[2].Value).ToString(), StringComparison.OrdinalIgnoreCase)))
                .ToList());
        }

        // The file is read whole in Get, so nothing stays open to release.
        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }

        public void Dispose() { }
    }

    public class ManagementBaseObject
    {
        static readonly string[] Properties = { "__CLASS", "ContainerName", "DomainName", "OwnerName", "Name" };
        internal readonly string line, className;
        readonly string[] values;

        internal ManagementBaseObject(string line)
        {
            this.line = line;
            values = line.Split('\t');
            className = values[0];
        }

        public object GetPropertyValue(string propertyName)
        {
            int i = Array.FindIndex(Properties, p => p.Equals(propertyName, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new ArgumentException("Not found: " + propertyName);
            return values[i];
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        readonly string path;

        internal ManagementObject(string path, string line) : base(line) { this.path = path; }

        // Removes this instance's line from the file.
        public void Delete()
        {
            List<string> lines = File.ReadAllLines(path).ToList();
            lines.Remove(line);
            File.WriteAllLines(path, lines);
        }
    }
}
