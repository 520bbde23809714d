namespace Norvedex.Uas.WindowsAuthenticationService
{
    public class UserNameConverter : IUserNameConverter
    {
        public string Convert(string oldFormat)
        {
            var split = oldFormat.Split('\\');
            // With "CORP\jdoe", the split gives [CORP, jdoe], and the result is "jdoe@CORP". Any
            // parts after the second are dropped.
            return split.Length == 1 ? oldFormat : $"{split[1]}@{split[0]}";
        }
    }
}
