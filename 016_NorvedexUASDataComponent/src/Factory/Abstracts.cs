namespace Norvedex.UAS.DataComponent.Factory.Abstracts
{
    /// <summary>
    /// Holds the namespace the in-memory fabric imports; nothing of it is used (its base class is
    /// Norvedex.UAS.DataComponent.BaseIdentityServerFactoryFabric).
    /// </summary>
    internal static class Namespace
    {
    }
}
