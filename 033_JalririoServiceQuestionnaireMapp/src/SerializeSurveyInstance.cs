/*
 * Turns the answers stored on a Norvedex survey-instance node into a dictionary keyed by question
 * id, then writes it as compact JSON into the supplied ResponseContent. Serialize first stores the
 * response object, the matrix flag and the node's root in fields, because GetType and the catch
 * block read them later. Each question is handled by its type: multiple-text items become a nested
 * name-to-value map, object and file answers are read from a single property or a collection,
 * panels are skipped, and other types pass through typed parsing helpers that drop values which
 * fail to parse. If an exception is thrown, its message goes to Content.Message and to the root's
 * PrintMessage, IsOK is not set, and the partly filled dictionary is still returned.
 */
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Serialize SurveyInstance
    /// </summary>
    public class SerializeSurveyInstance
    {
        /// <summary>
        /// Set by each Serialize call and read by GetType, so it decides whether every question is
        /// classified by its cell type or by its own type.
        /// </summary>
        public bool IsMatrix;
        /// <summary>
        /// The caller's response object, which receives the JSON, the success flag or the error
        /// message.
        /// </summary>
        public ResponseContent Content;
        /// <summary>
        /// Root of the serialized node, used to resolve single file paths and to print error
        /// messages.
        /// </summary>
        public INorvedexRoot MgobjRoot;

        /// <summary>
        /// Serialize the SurveyInstance in a json string
        /// </summary>
        /// <param name="node">SurveyInstance Jalririo node</param>
        /// <param name="serializeSurvey">Structure of survey deserialize to prepare json string</param>
        /// <param name="responseContent">Preset the structure of success response</param>
        /// <param name="isMatrix">IsMatrix</param>
        /// <returns>Answers of the survey instance by question id</returns>
        public IDictionary<string, object> Serialize(INorvedexObject node,
            SerializeSurvey serializeSurvey, bool isMatrix, ResponseContent responseContent)
        {
            // Keyed by question IdAbs; a duplicate id makes Add throw, which ends the run in the
            // catch block.
            IDictionary<string, object> dictInstance = new Dictionary<string, object>();

            // The fields are assigned before the try block so the catch block can always reach
            // Content and MgobjRoot.
            Content = responseContent;
            IsMatrix = isMatrix;
            MgobjRoot = node.Root;
            try
            {
                foreach (Question question in serializeSurvey.ListQuestions)
                {
                    string questionId = question.IdAbs;
                    if (GetType(question) == QuestionType.multipletext)
                    {
                        IDictionary<string, object> multipleTextAnswer = new Dictionary<string, object>();
                        foreach (MultipleTextItem answerMultipleTextItem in question.Items)
                        {
                            string answerMultipleTextItemtId = answerMultipleTextItem.IdAbs;
                            IDictionary<string, JToken> additionalData = answerMultipleTextItem.AdditionalData;
                            // Items without a "name" entry in AdditionalData are left out, and
                            // that name, not the item id, becomes the key in the nested map.
                            if (additionalData != null && additionalData.ContainsKey("name"))
                            {
                                string answerName = additionalData["name"].ToString();
                                object multipleTextItemValue = GetMultipleTextItemValue(answerMultipleTextItem.InputType,
                                    node, answerMultipleTextItemtId);
                                multipleTextAnswer.Add(answerName.ToString(), multipleTextItemValue);
                            }
                        }
                        // The nested map is added even when no item had a name, which gives an
                        // empty JSON object for that question.
                        dictInstance.Add(questionId, multipleTextAnswer);
                        continue;
                    }
                    if (GetType(question) == QuestionType.@object)
                    {
                        string answerId = question.AnswerId;

                        // A multi-select answer is a collection of linked objects; any other value
                        // of the flag reads one property holding a single id.
                        if (question.MultiSelect == true)
                        {
                            INorvedexCollection answerAskedObjectIds = node.GetCollection(answerId);
                            // An empty collection adds nothing, so the question is absent from the
                            // output rather than an empty list.
                            if (answerAskedObjectIds.Count > 0)
                            {
                                List<string> answerList = new List<string>();
                                foreach (INorvedexObject answerId2 in answerAskedObjectIds)
                                {
                                    answerList.Add(answerId2.GetPropertyValue(Utilities.MA_IdAbs));
                                }
                                dictInstance.Add(questionId, answerList);

                            }
                        }
                        else
                        {
                            string answerAskedObjectId = node.GetPropertyValue(answerId);
                            // An empty string means unanswered; a single id is still wrapped in a
                            // list so that its shape matches the multi-select case.
                            if (answerAskedObjectId != "")
                            {
                                List<string> answerList = new List<string> { answerAskedObjectId };
                                dictInstance.Add(questionId, answerList);
                            }

                        }
                        continue;
                    }
                    if (GetType(question) == QuestionType.file)
                    {
                        string answerAttachedFileId = question.AnswerId;
                        
                        // Both branches emit a list of name/content pairs, and content holds the
                        // file's IdAbs or its stored path, not the file data.
                        if (question.AllowMultiple == true)
                        {
                            INorvedexCollection answerAskedFileIds = node.GetCollection(answerAttachedFileId);
                            if (answerAskedFileIds.Count > 0)
                            {
                                List<Dictionary<string, string>> answerList = new List<Dictionary<string, string>>();
                                foreach (INorvedexObject answerId in answerAskedFileIds)
                                {
                                    // The extension comes from the path returned by this function
                                    // call on the item, so a short name "report" with a returned
                                    // path ending ".pdf" gives the name "report.pdf".
                                    string attachedFileExtension = Path.GetExtension(((INorvedexItem)answerId).CallFunctionString("~FFopcJjTGnIC[StaticDocumentFilePathGet]"));
                                    Dictionary<string, string> fileAttrributes = new Dictionary<string, string>()
                                    {
                                        {"name", answerId.GetPropertyValue(Utilities.MA_ShortName) + attachedFileExtension },
                                        {"content", answerId.GetPropertyValue(Utilities.MA_IdAbs) }
                                    };
                                    answerList.Add(fileAttrributes);
                                }
                                dictInstance.Add(questionId, answerList);
                                
                            }
                        }
                        else
                        {
                            string answerAskedFileId = node.GetPropertyValue(answerAttachedFileId);
                            if (answerAskedFileId != "")
                            {
                                List<Dictionary<string, string>> answerList = new List<Dictionary<string, string>>();

                                // The single answer is a path that is resolved through the root,
                                // and the entry is added only if that object exists.
                                INorvedexObject attachedFile = MgobjRoot.GetObjectFromPath(answerAskedFileId);
                                if (attachedFile.Exists())
                                {
                                    string attachedFileExtension = Path.GetExtension(((INorvedexItem)attachedFile).CallFunctionString("~FFopcJjTGnIC[StaticDocumentFilePathGet]"));
                                    answerList.Add(new Dictionary<string, string>()
                                    {
                                        {"name", attachedFile.GetPropertyValue(Utilities.MA_ShortName) + attachedFileExtension },
                                        {"content", answerAskedFileId }
                                    });
                                    dictInstance.Add(questionId, answerList);
                                }

                            }

                        }
                        continue;
                    }
                    if (GetType(question) == QuestionType.panel)
                    {
                        continue;
                    }
                    // All remaining types store their answer in one property, and an empty value
                    // means the question is skipped, so the typed branches below never see an
                    // empty string.
                    string answerJalririoId = question.AnswerId;

                    string answerValue = node.GetPropertyValue(answerJalririoId);
                    if (answerValue == "")
                    {
                        continue;
                    }
                    if (GetType(question) == QuestionType.checkbox)
                    {
                        // Checkbox answers are stored as JSON text and pass through as a parsed
                        // array or object; text that is not JSON throws and ends the whole run in
                        // the catch block.
                        JContainer value = JsonConvert.DeserializeObject<JContainer>(answerValue);
                        dictInstance.Add(questionId, value);
                        continue;
                    }
                    if (GetType(question) == QuestionType.rating)
                    {
                        // A rating that is not a whole number, for example "4.5", is dropped
                        // instead of being sent as text.
                        int? ratingAsInt = GetIntValue(node, answerJalririoId);
                        if (ratingAsInt == null)
                        {
                            continue;
                        }
                        dictInstance.Add(questionId, ratingAsInt);
                        continue;
                    }
                    // Number and date inputs are only recognised on plain text questions; text
                    // questions with other input types reach the raw-string fallback.
                    if (GetType(question) == QuestionType.text && question.InputType == InputType.number)
                    {
                        double? rightNumberAsDouble = GetNumberValue(node, answerJalririoId);
                        if (rightNumberAsDouble == null)
                        {
                            continue;
                        }
                        dictInstance.Add(questionId, rightNumberAsDouble);
                        continue;
                    }
                    if (GetType(question) == QuestionType.text && question.InputType == InputType.date)
                    {
                        string rightDateFormated = GetDateValue(node, answerJalririoId);
                        if (rightDateFormated == null)
                        {
                            continue;
                        }
                        dictInstance.Add(questionId, rightDateFormated);
                        continue;
                    }
                    if (GetType(question) == QuestionType.boolean)
                    {
                        bool? rightBoolValue = GetBoolValue(node, answerJalririoId);
                        if (rightBoolValue == null)
                        {
                            continue;
                        }
                        dictInstance.Add(questionId, rightBoolValue);
                        continue;
                    }
                    // Any type without its own branch is sent as the raw stored string.
                    dictInstance.Add(questionId, answerValue);
                }
                // Formatting.None gives single-line JSON, and entries whose value is null are
                // omitted.
                string content = Newtonsoft.Json.JsonConvert.SerializeObject(dictInstance, Formatting.None,
                    new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                // Reached only after every question was processed without an exception.
                Content.InstanceData = content;
                Content.IsOK = true;
            }
            catch (Exception ex)
            {
                Content.Message = ex.Message;
                MgobjRoot.PrintMessage(ex.Message);
            }
            // Returned on both success and failure, so callers check Content.IsOK to tell the two
            // apart.
            return dictInstance;
        }

        /// <summary>
        /// Tries number, then date, according to the item's input type, and falls back to the raw
        /// property string, so an item with number input and the value "abc" yields "abc". Each
        /// helper is called twice, reading the property again.
        /// </summary>
        private static object GetMultipleTextItemValue(InputType? inputType, INorvedexObject node, string answerId)
        {
            if (inputType == InputType.number && GetNumberValue(node, answerId) != null)
            {
                return GetNumberValue(node, answerId);
            }
            if (inputType == InputType.date && GetDateValue(node, answerId) != null)
            {
                return GetDateValue(node, answerId);
            }
            return node.GetPropertyValue(answerId);
        }

        private static int? GetIntValue(INorvedexObject node, string answerId)
        {
            int fromConvert;
            // Parses with the current culture, so "007" gives 7, while "" or "4.5" give null.
            return int.TryParse(node.GetPropertyValue(answerId), out fromConvert) ? (int?)fromConvert : null;
        }

        private static bool? GetBoolValue(INorvedexObject node, string answerId)
        {
            // An empty value gives null, "1" gives true, and any other text such as "0" or "true"
            // gives false.
            return node.GetPropertyValue(answerId) == "" ? (bool?)null : node.GetPropertyValue(answerId) == "1";
        }

        private static string GetDateValue(INorvedexObject node, string answerId)
        {
            DateTime dateTime;
            // Parsing follows the current culture, and the result keeps only the date in
            // year-month-day form, dropping any time of day.
            if (DateTime.TryParse(node.GetPropertyValue(answerId), out dateTime))
            {
                return dateTime.ToString("yyyy-MM-dd");
            }
            return null;
        }

        private static double? GetNumberValue(INorvedexObject node, string answerId)
        {
            double number;
            // NumberStyles.Any with the invariant culture accepts thousands separators and
            // exponents, so "1,234.5" gives 1234.5 and "1.5e3" gives 1500.
            return double.TryParse(node.GetPropertyValue(answerId), NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? (double?)number : null;
        }

        private QuestionType? GetType(Question question)
        {
            // Matrix questions are classified by CellType and all others by Type, so an unset
            // value of either matches no branch and ends in the raw-string fallback.
            return IsMatrix ? question.CellType : question.Type;
        }
    }
}
