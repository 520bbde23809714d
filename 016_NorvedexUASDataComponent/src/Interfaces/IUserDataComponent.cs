using System.Threading.Tasks;
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.Entities;

namespace Norvedex.UAS.DataComponent.Interfaces
{
    /// <summary>Checks passwords (through the authentication bridge) and keeps the users who signed in.</summary>
    public interface IUserDataComponent
    {
        Task<AuthenticationResult> Authenticate(string environmentId, string username, string password);

        User Get(string subject);

        void Insert(User user);
    }
}
