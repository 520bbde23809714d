/*
 * Declares the publish step, which takes a UasSetting and a target PublishVersion and reports its
 * outcome as a TaskResult.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Models;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Interfaces
{
  public enum PublishVersion
  {
    /// <summary>
    /// The members have no explicit values, so V770 is 0 and V785 is 1 when stored as integers.
    /// </summary>
    V770,
    V785
  }

  public interface IPublisherProcess
  {    
    TaskResult Execute(UasSetting uasSetting, PublishVersion version, string publishSettingFile, string file);
  }
}
