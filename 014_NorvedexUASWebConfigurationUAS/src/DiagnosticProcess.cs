/*
 * Runs two checks on the UAS settings, General then Provider, and returns one
 * DiagnosticSectionResult per check. Each check gets its own fresh JObject. A section is added
 * when it fails, or when it passes and isVerbose is true. A failing section carries its JObject,
 * serialized to JSON, as ErrorMessage.
 */
using System.Collections.Generic;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Norvedex.UAS.Web.Configuration.UAS
{
  public class DiagnosticProcess : IDiagnosticProcess
  {
    /// <summary>
    /// Diagnostic
    /// </summary>
    public IEnumerable<DiagnosticSectionResult> Diagnostic(UasSetting uasSettings, bool isVerbose = true)
    {
      var uasValidator = new UasValidator();

      // The nested objects are built before CheckGeneral runs, and whatever the object holds
      // afterwards is what a failure reports.
      dynamic uasInformation = new JObject();

      uasInformation.general = new JObject();
      uasInformation.provider = new JObject();
      uasInformation.general.frontserver = new JObject();

      var diagnosticList = new List<DiagnosticSectionResult>();

      // check General
      var generalResult = uasValidator.CheckGeneral(uasSettings, uasInformation);

      // This is the same as !generalResult || isVerbose, so with isVerbose false only failures are
      // listed.
      if ((generalResult && isVerbose) || !generalResult)
      {
        diagnosticList.Add(new DiagnosticSectionResult
        {
          Id = 1,
          ErrorMessage = generalResult ? string.Empty : JsonConvert.SerializeObject(uasInformation),
          IsSuccess = generalResult,
          SectionName = "General"
        });
      }

      // Using a separate object keeps the provider output out of the General error text.
      dynamic providerInformation = new JObject();
      providerInformation.provider = new JObject();
      providerInformation.provider.saml2 = new JObject();
      providerInformation.provider.saml2.metadataLocation = new JObject();

      var providerResult = uasValidator.CheckProvider(uasSettings, providerInformation);

      if ((providerResult && isVerbose) || !providerResult)
      {
        diagnosticList.Add(new DiagnosticSectionResult
        {
          Id = 1,
          ErrorMessage = providerResult ? string.Empty : JsonConvert.SerializeObject(providerInformation),
          IsSuccess = providerResult,
          SectionName = "Provider"
        });
      }

      // The list is empty when both checks pass and isVerbose is false.
      return diagnosticList;
    }
  }
}
