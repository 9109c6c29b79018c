// Stand-in for System.DirectoryServices.AccountManagement, which Mono lacks, and for the Active
// Directory domain that it asks. It holds only what S9Logic calls. The domain's groups come from
// the file named by the DOMAIN_GROUPS_FILE environment variable, one group a line:
//     GROUPNAME: member1, member2
// A group that the file does not hold gives null, as a real directory does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
        {
            ContextType = contextType;
        }

        public ContextType ContextType { get; }

        public void Dispose()
        {
        }

        internal Dictionary<string, List<string>> readGroups()
        {
            var groups = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            string file = Environment.GetEnvironmentVariable("DOMAIN_GROUPS_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return groups;
            foreach (string line in File.ReadAllLines(file))
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                groups[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Split(',')
                    .Select(member => member.Trim()).Where(member => member.Length > 0).ToList();
            }
            return groups;
        }
    }

    public class Principal : IDisposable
    {
        public string Name { get; set; }

        public void Dispose()
        {
        }
    }

    public class UserPrincipal : Principal
    {
    }

    public class GroupPrincipal : Principal
    {
        private List<string> members;

        public IEnumerable<Principal> Members
        {
            get { return members.Select(name => new UserPrincipal { Name = name }); }
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            List<string> members;
            if (identityValue == null || !context.readGroups().TryGetValue(identityValue, out members))
                return null;
            return new GroupPrincipal { Name = identityValue, members = members };
        }
    }
}
