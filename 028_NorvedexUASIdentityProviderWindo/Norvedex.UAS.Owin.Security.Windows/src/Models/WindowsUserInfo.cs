using System;
using System.Collections.Generic;

namespace Norvedex.UAS.Owin.Security.Windows.Models
{
    /// <summary>
    /// The Windows user a code of the Windows sign-in service stands for: its token's subject and groups
    /// ("sid:name") and what the directory knows of it. The service's token endpoint answers it as JSON.
    /// </summary>
    public class WindowsUserInfo
    {
        public string Subject { get; set; }
        public string AccessToken { get; set; }
        public int ExpiresIn { get; set; }
        public string Scope { get; set; }
        /// <summary>The state the sign-in was asked with.</summary>
        public string State { get; set; }
        public string TokenType { get; set; }
        public IEnumerable<string> WindowsPrincipalGroup { get; set; }
        public string EmailAddress { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string VoiceTelephoneNumber { get; set; }
        public string EmployeeId { get; set; }
        public string DisplayName { get; set; }
        public DateTime? AccountExpirationDate { get; set; }
        public string Description { get; set; }
        public string SamAccountName { get; set; }
    }
}
