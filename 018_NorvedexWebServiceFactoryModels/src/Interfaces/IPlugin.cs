namespace Norvedex.WebServiceFactory.Interfaces
{
    /// <summary>
    /// A type the plug-in container creates by itself from the Norvedex libraries it finds; the
    /// configuration hands it its parameters as text.
    /// </summary>
    public interface IPlugin
    {
        string Parameters { get; set; }
    }
}
