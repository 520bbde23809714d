/*
 * Outcome shared by the validate and publish calls; Result is an untyped object, so callers must
 * cast it.
 */
using Norvedex.UAS.Web.Configuration.Abstractions.Models;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Interfaces
{
  public class TaskResult
  {
    public bool IsSuccess { get; set; }
    public string ErrorMessage { get; set; }
    public object Result { get; set; }
  }
}
