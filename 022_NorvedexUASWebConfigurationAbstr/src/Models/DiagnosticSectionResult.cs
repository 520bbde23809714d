/*
 * Plain result row for one diagnostic section; it carries no JSON attributes.
 */
using System.Collections.Generic;

namespace Norvedex.UAS.Web.Configuration.Abstractions.Models
{
  public class DiagnosticSectionResult
  {
    public int Id { get; set; }
    public string SectionName { get; set; }
    public bool IsSuccess { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// The list is not initialized, so it stays null until an implementation assigns one.
    /// </summary>
    public List<string> WarningMessage { get; set; }
  }
}
