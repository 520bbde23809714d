/*
 * Scans a log file for diagnostics by grouping its lines into records and passing each record
 * through CheckRecord. A record starts at a line that begins with "20". ERROR records become JSON
 * strings through ParseRecord, and their messages feed DeepAnalyze, which maps them to fix texts
 * from a JSON definitions file. DEBUG records supply authentication configuration text, an SSP URL
 * and a security key, which are held in fields. Analyze imports the last configuration found and
 * runs the configuration diagnostic on it, while Analyse only appends a Logging section to results
 * passed by reference. The fields are filled during the scan and never cleared, so each call adds
 * to what earlier calls collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Norvedex.UAS.Web.Configuration.UAS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Norvedex.UAS.Web.Configuration
{
    public class LoggingDiagnostic
    {
        /// <summary>
        /// Distinct ERROR messages, filled by ParseRecord and matched against the definitions in
        /// DeepAnalyze.
        /// </summary>
        private readonly List<string> _warningMessage;
        private readonly string _loggingFile;
        private readonly string _errorDefinition;
        /// <summary>
        /// Text after each "Authentication configuration : " marker, in log order; only the last
        /// entry is validated.
        /// </summary>
        private readonly List<string> _configurations;
        private string _sspUrl;
        private string _securityKey;

        public LoggingDiagnostic(string loggingFile, string errorDefinition)
        {
            _loggingFile = loggingFile;
            _errorDefinition = errorDefinition;
            _warningMessage = new List<string>();
            _configurations = new List<string>();
        }
        
        /// <summary>
        /// Returns true when the file held no ERROR record. The caller's sequence is copied into a
        /// new list, the Logging section is added, and the reference is replaced with that list.
        /// </summary>
        public bool Analyse(ref IEnumerable<DiagnosticSectionResult> diagnosticResult)
        {
            var errors = new List<string>();
            var lines = File.ReadAllLines(_loggingFile);
            var liner = new StringBuilder();
            foreach (var line in lines)
            {
                // A line beginning with "20" opens a new record and closes the previous one; any
                // other line continues the current record. Lines before the first such line form a
                // record of their own.
                if (line.StartsWith("20"))
                {
                    if (!String.IsNullOrEmpty(liner.ToString()))
                    {
                        var record = liner.ToString();
                        CheckRecord(record, errors);
                    }

                    liner = new StringBuilder();
                }

                liner.AppendLine(line);
            }

            // The last record has no next record to close it.
            if (liner.Length > 0)
            {
                CheckRecord(liner.ToString(), errors);
            }

            var currentDiagnosticSectionResults = new List<DiagnosticSectionResult>(diagnosticResult);

            // DeepAnalyze runs inside the initializer, after the scan, because it reads the
            // messages ParseRecord gathered. ErrorMessage is a JSON array of the per-record JSON
            // strings.
            var logResult = new DiagnosticSectionResult
            {
                IsSuccess = !errors.Any(),
                ErrorMessage = errors.Any() ? JsonConvert.SerializeObject(errors) : string.Empty,
                SectionName = "Logging",
                WarningMessage = DeepAnalyze()
            };
            currentDiagnosticSectionResults.Add(logResult);
            diagnosticResult = currentDiagnosticSectionResults;
            return !errors.Any();
        }

        /// <summary>
        /// Runs the same scan as Analyse, but builds a fresh result list instead of extending one
        /// passed in.
        /// </summary>
        public IEnumerable<DiagnosticSectionResult> Analyze()
        {
            var errors = new List<string>();
            var lines = File.ReadAllLines(_loggingFile);
            var liner = new StringBuilder();
            foreach (var line in lines)
            {
                if (line.StartsWith("20"))
                {
                    if (!String.IsNullOrEmpty(liner.ToString()))
                    {
                        var record = liner.ToString();
                        CheckRecord(record, errors);
                    }

                    liner = new StringBuilder();
                }

                liner.AppendLine(line);
            }

            // The last record has no next record to close it.
            if (liner.Length > 0)
            {
                CheckRecord(liner.ToString(), errors);
            }
            
            var diagnosticSectionResults = new List<DiagnosticSectionResult>();

            var logResult = new DiagnosticSectionResult
            {
                IsSuccess = !errors.Any(),
                ErrorMessage = errors.Any() ? JsonConvert.SerializeObject(errors) : string.Empty,
                SectionName = "Logging",
                WarningMessage = DeepAnalyze()
            };

            // If no configuration record was found, a single Error section replaces both the
            // configuration results and the Logging result.
            if (_configurations.Count > 0)
            {
                diagnosticSectionResults.AddRange(ValidateConfiguration());
                diagnosticSectionResults.Add(logResult);
            }
            else
            {
                var nonLogResult = new DiagnosticSectionResult
                {
                    IsSuccess = false,
                    ErrorMessage = "Your log file is not in a correct format",
                    SectionName = "Error"
                };
                diagnosticSectionResults.Add(nonLogResult);
            }

            return diagnosticSectionResults;
        }

        private IEnumerable<DiagnosticSectionResult> ValidateConfiguration()
        {
            // Uses the SSP URL and security key from the last records that carried them; either
            // stays null if the log had none.
            var import = new ImportProcess(_sspUrl, _securityKey);
            var setting = import.Import(_configurations.Last());
            var diag = new DiagnosticProcess();
            var diagnosticResult = diag.Diagnostic(setting, true);
            return diagnosticResult;
        }

        private List<string> DeepAnalyze()
        {
            var issues = new List<string>();
            if (_warningMessage.Any())
            {
                // The definitions file is read only when at least one ERROR message was collected.
                var readAllText = File.ReadAllText(_errorDefinition);
                var issue = JsonConvert.DeserializeObject<List<WarningDefinition>>(readAllText);
                foreach (var message in _warningMessage)
                {
                    foreach (var definition in issue)
                    {
                        // For each message, the first matching definition with a non-empty Fix
                        // that is not already listed adds its fix and ends the search. A match
                        // whose fix is already listed does not stop the search.
                        if (message.Contains(definition.Error) && !String.IsNullOrEmpty(definition.Fix) && !issues.Contains(definition.Fix))
                        {
                            issues.Add(definition.Fix);
                            break;
                        }
                    }
                }
            }
            return issues;
        }

        private void CheckRecord(string record, List<string> errors)
        {
            if (record.Contains(" ERROR "))
            {
                errors.Add(ParseRecord(record));
            }

            if (record.Contains(" DEBUG ") && record.Contains("Authentication configuration : "))
            {
                // Takes everything after the last marker, including the trailing line ending,
                // unlike the SSP and key values below.
                _configurations.Add(record.Substring(record.LastIndexOf("Authentication configuration : ", StringComparison.Ordinal) + "Authentication configuration : ".Length));
            }
            if (record.Contains(" DEBUG ") && record.Contains("SSP : "))
            {
                // AppendLine adds the platform's line ending, so that and any quotes are stripped to
                // leave a bare URL. A later SSP record overwrites an earlier one.
                _sspUrl = (record.Substring(record.LastIndexOf("SSP : ", StringComparison.Ordinal) + "SSP : ".Length)).Replace("\"", "").Replace(Environment.NewLine, "");
            }
            if (record.Contains(" DEBUG ") && record.Contains("SecurityKey : "))
            {
                _securityKey = (record.Substring(record.LastIndexOf("SecurityKey : ", StringComparison.Ordinal) + "SecurityKey : ".Length)).Replace("\"", "").Replace(Environment.NewLine, "");
            }
        }

        private string ParseRecord(string record)
        {
            dynamic jObject = new JObject();
            string first;
            string last;
            if (record.Contains("{"))
            {
                // Everything from the first "{" is kept whole as moredetails, so dashes inside it
                // do not disturb the split below.
                first = record.Substring(0, record.IndexOf("{", StringComparison.Ordinal));
                last = record.Substring(record.IndexOf("{", StringComparison.Ordinal));
            }
            else
            {
                first = record;
                last = string.Empty;
            }
            // With the limit of seven, "Y-M-D t i n s -p -q -c -m x-y" gives parts Y, M, "D t i n
            // s ", "p ", "q ", "c " and "m x-y". The fourth and fifth parts are skipped, and later
            // dashes stay inside the message.
            var arr = first.Split(new[] {'-'},7);
            jObject.year = arr[0];
            jObject.month = arr[1];

            // The third part holds day, time, id level, name level and source separated by single
            // spaces; too few parts here or in the split above throws.
            var day = arr[2].Split(' ');
            jObject.day = day[0];
            jObject.time = day[1];

            jObject.idlevel = day[2];
            jObject.namelevel = day[3];
            jObject.source = day[4];
            jObject.category = arr[5];
            jObject.message = arr[6];
            // Each message is recorded once, keeping first-seen order for DeepAnalyze.
            if (!_warningMessage.Contains(jObject.message.ToString()))
            {
                _warningMessage.Add(jObject.message.ToString());
            }
            if (!string.IsNullOrEmpty(last))
            {
                jObject.moredetails = last;
            }
            return JsonConvert.SerializeObject(jObject);
        }
    }
}
