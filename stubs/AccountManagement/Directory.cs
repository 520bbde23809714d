// Stand-in for System.DirectoryServices.AccountManagement, which Mono lacks, with the calls the Windows
// sign-in service makes: the directory (a domain controller, which can't be had) is the machine's own user
// and group database (/etc/passwd, /etc/group). A user is found by its account name (also given as
// DOMAIN\name or name@domain); its names and telephone number are those of its passwd comment field
// ("Full Name,Room,Work Phone,Home Phone,Other"); its groups are its primary group and the groups that list it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine,
        Domain,
        ApplicationDirectory,
    }

    public class PrincipalContext : IDisposable
    {
        internal const string Users = "/etc/passwd";
        internal const string Groups = "/etc/group";

        public PrincipalContext(ContextType contextType)
        {
            ContextType = contextType;
            Name = contextType == ContextType.Machine ? Environment.MachineName : Environment.UserDomainName;
        }

        public ContextType ContextType { get; }

        public string Name { get; }

        /// <summary>The records of a database file, split on ':' (none when the file is not there).</summary>
        internal static IEnumerable<string[]> Records(string file) =>
            File.Exists(file)
                ? File.ReadAllLines(file).Where(line => line.Length > 0 && line[0] != '#').Select(line => line.Split(':'))
                : Enumerable.Empty<string[]>();

        public void Dispose()
        {
        }
    }

    public abstract class Principal
    {
        protected Principal(PrincipalContext context)
        {
            Context = context;
        }

        public PrincipalContext Context { get; }

        public string SamAccountName { get; protected set; }

        public string Name => SamAccountName;

        public string DisplayName { get; protected set; }

        public string Description { get; protected set; }
    }

    public abstract class AuthenticablePrincipal : Principal
    {
        protected AuthenticablePrincipal(PrincipalContext context) : base(context)
        {
        }

        /// <summary>When the account expires; null: never (the database keeps no expiry here).</summary>
        public DateTime? AccountExpirationDate { get; protected set; }
    }

    public class GroupPrincipal : Principal
    {
        internal GroupPrincipal(PrincipalContext context, string name) : base(context)
        {
            SamAccountName = name;
        }
    }

    public class UserPrincipal : AuthenticablePrincipal
    {
        private readonly string _groupId;

        private UserPrincipal(PrincipalContext context, string[] record) : base(context)
        {
            SamAccountName = record[0];
            _groupId = record.Length > 3 ? record[3] : null;
            string[] comment = (record.Length > 4 ? record[4] : "").Split(',');
            string Field(int i) => i < comment.Length && comment[i].Trim().Length > 0 ? comment[i].Trim() : null;
            DisplayName = Field(0);
            VoiceTelephoneNumber = Field(2);
            Description = Field(4);
            string[] names = (DisplayName ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            GivenName = names.FirstOrDefault();
            Surname = names.Length > 1 ? names[names.Length - 1] : null;
            MiddleName = names.Length > 2 ? string.Join(" ", names.Skip(1).Take(names.Length - 2)) : null;
        }

        public string EmailAddress { get; }
        public string GivenName { get; }
        public string MiddleName { get; }
        public string Surname { get; }
        public string VoiceTelephoneNumber { get; }
        public string EmployeeId { get; }

        /// <summary>The user of this account name (or DOMAIN\name, name@domain); null when there is none.</summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (identityValue == null) throw new ArgumentNullException(nameof(identityValue));
            string name = identityValue.Substring(identityValue.IndexOf('\\') + 1);
            if (name.Contains("@")) name = name.Substring(0, name.IndexOf('@'));
            var record = PrincipalContext.Records(PrincipalContext.Users).FirstOrDefault(r => r[0] == name);
            return record == null ? null : new UserPrincipal(context, record);
        }

        /// <summary>The groups whose members the user is: its primary group and the groups that list it.</summary>
        public PrincipalSearchResult<Principal> GetAuthorizationGroups() =>
            new PrincipalSearchResult<Principal>(PrincipalContext.Records(PrincipalContext.Groups)
                .Where(r => r.Length > 2 && (r[2] == _groupId || (r.Length > 3 && r[3].Split(',').Contains(SamAccountName))))
                .Select(r => new GroupPrincipal(Context, r[0])));
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> _results;

        internal PrincipalSearchResult(IEnumerable<T> results)
        {
            _results = results.ToList();
        }

        public IEnumerator<T> GetEnumerator() => _results.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}
