// Stand-in for Microsoft.QueryStringDotNET: QueryString builds and parses "a=b&c=d" strings, names and values
// URL-encoded. A value of null is written as the bare name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.QueryStringDotNET
{
    public class QueryString : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public bool Contains(string name) => parameters.Any(p => p.Key == name);

        public string this[string name]
        {
            get
            {
                foreach (var p in parameters)
                {
                    if (p.Key == name)
                        return p.Value;
                }
                throw new KeyNotFoundException(name);
            }
        }

        public static QueryString Parse(string str)
        {
            var result = new QueryString();
            if (string.IsNullOrEmpty(str))
                return result;
            foreach (var pair in str.Split('&'))
            {
                int i = pair.IndexOf('=');
                if (i < 0)
                    result.Add(Uri.UnescapeDataString(pair), null);
                else
                    result.Add(Uri.UnescapeDataString(pair.Substring(0, i)), Uri.UnescapeDataString(pair.Substring(i + 1)));
            }
            return result;
        }

        public override string ToString() => string.Join("&", parameters.Select(p =>
            p.Value == null ? Uri.EscapeDataString(p.Key) : Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => parameters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
