/*
 * Contract for rewriting a user name from one textual format to another.
 */
namespace Norvedex.Uas.WindowsAuthenticationService
{
    public interface IUserNameConverter
    {
        string Convert(string oldFormat);
    }
}
