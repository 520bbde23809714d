using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace Norvedex.UAS.DataComponent.Entities
{
    /// <summary>
    /// A user who signed in, with the claims of the last sign-in. Error carries a refused local
    /// sign-in's message and is not kept.
    /// </summary>
    [Serializable]
    public class User
    {
        public string Username { get; set; }
        public string Subject { get; set; }
        public bool Enabled { get; set; }
        public string Provider { get; set; }
        public string ProviderId { get; set; }
        public IEnumerable<Claim> Claims { get; set; }
        public string Error { get; set; }
    }
}
