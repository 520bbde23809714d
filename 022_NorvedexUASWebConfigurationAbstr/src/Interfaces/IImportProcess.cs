/*
 * Declares how a configuration file path is turned into a UasSetting model.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Models;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Interfaces
{
  public interface IImportProcess
  {
    UasSetting Import(string configFile);
  }
}
