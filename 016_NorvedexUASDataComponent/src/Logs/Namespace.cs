namespace Norvedex.UAS.DataComponent.Logs
{
    /// <summary>Holds the namespace the NCache data components import; nothing of it is used.</summary>
    internal static class Namespace
    {
    }
}
