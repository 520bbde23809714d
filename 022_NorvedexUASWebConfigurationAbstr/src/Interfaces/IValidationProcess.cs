/*
 * Declares a check of a UasSetting, with the outcome reported as a TaskResult.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Models;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Interfaces
{
  public interface IValidationProcess
  {
    TaskResult Validate(UasSetting uasSetting);
  }
}
