/*
 * Declares a diagnostic pass over a UasSetting that yields DiagnosticSectionResult entries;
 * isVerbose is true when callers leave it out.
 */
using System.Collections.Generic;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Interfaces
{
  public interface IDiagnosticProcess
  {
    IEnumerable<DiagnosticSectionResult> Diagnostic(UasSetting uasSettings, bool isVerbose = true);
  }
}
