using System;
using IdentityServer3.Core.Models;

namespace Norvedex.UAS.DataComponent.Entities
{
    /// <summary>
    /// A scope as configured (Name, DisplayName, Description) or standard. Type is the framework's
    /// default, Resource, unless set.
    /// </summary>
    [Serializable]
    public class Scope
    {
        public Scope()
        {
            Type = ScopeType.Resource;
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ScopeType Type { get; set; }
    }
}
