using System;

namespace Norvedex.UAS.DataComponent.Entities
{
    public enum TokenType
    {
        AuthorizationCode = 1,
        TokenHandle = 2,
        RefreshToken = 3
    }

    /// <summary>A stored grant: its handle, owner, expiry and the grant itself as JSON.</summary>
    [Serializable]
    public class Token
    {
        public string Key { get; set; }
        public string ClientId { get; set; }
        public string SubjectId { get; set; }
        public DateTimeOffset Expiry { get; set; }
        public string JsonCode { get; set; }
        public TokenType TokenType { get; set; }
    }
}
