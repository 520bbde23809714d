/*
 * Writes one submitted survey answer set onto a Norvedex object. Deserialize walks the questions
 * of a SerializeSurvey, finds each answer in the data dictionary by the question's IdAbs, and
 * stores it in the property or collection that the question's AnswerId names, in a way that
 * depends on the question type. In matrix mode it uses the cell type instead of the question type.
 * The outcome is reported through the shared ResponseContent, so callers read Content after the
 * call. An exception stops the loop and leaves earlier writes in place.
 */
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class DeserializeSurveyInstance
    {
        /// <summary>
        /// Root of the node being filled, set at the start of each Deserialize call; used to
        /// resolve object ids and paths and to print error messages.
        /// </summary>
        private INorvedexRoot MgobjRoot;

        /// <summary>
        /// Caller-supplied result holder; IsOK is set to true only after every question has been
        /// processed without an exception.
        /// </summary>
        public ResponseContent Content;
        public bool IsMatrix;

        /// <summary>
        /// node.Root is read before the try block, so a failure there reaches the caller instead of
        /// being written to Content.
        /// </summary>
        public void Deserialize(IDictionary<string, object> data, SerializeSurvey serializeSurvey, INorvedexObject node, bool isMatrix, ResponseContent responseContent)
        {
            Content = responseContent;
            MgobjRoot = node.Root;
            IsMatrix = isMatrix;

            try
            {
                foreach (Question q in serializeSurvey.ListQuestions)
                {
                    string idQuestion = q.IdAbs;
                    // A null type matches none of the named branches and falls to the final
                    // generic branch, which stores the raw value.
                    QuestionType? questionType = GetType(q);

                    if (questionType == QuestionType.multipletext)
                    {
                        dynamic obj;
                        if (data.TryGetValue(idQuestion, out obj))
                        {
                            // The answer is an object keyed by item name. It is re-parsed with
                            // DateParseHandling.None so that date strings stay strings;
                            // SetDateValue accepts only string values.
                            dynamic answers = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj.ToString(), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                            foreach (MultipleTextItem i in q.Items)
                            {
                                string idAnswer = "~" + i.IdAbs;
                                IDictionary<string, JToken> idictionary = i.AdditionalData;

                                // Items without a name in AdditionalData are skipped, so their
                                // properties keep whatever they held before.
                                if (idictionary != null && idictionary.ContainsKey("name"))
                                {
                                    string name = (string)idictionary["name"].ToString();
                                    InputType? inputType = i.InputType;
                                    // Cleared first, so an item missing from the answers, or a
                                    // date that fails to parse, leaves the property empty rather
                                    // than holding an old value.
                                    SetEmptyValue(node, idAnswer);

                                    if (inputType == InputType.date)
                                    {
                                        SetDateValue(node, answers, idAnswer, name);
                                    }
                                    else
                                    {
                                        if (answers.TryGetValue(name, out dynamic value))
                                        {
                                            node.SetPropertyValue(idAnswer, value);
                                        }

                                    }

                                }
                            }
                        }

                    }
                    else if (questionType == QuestionType.checkbox)
                    {

                        string idAnswer = q.AnswerId;
                        
                        // The selected values are re-serialized into one compact JSON string, with
                        // null-valued members omitted; for example an array of "a" and "b" is
                        // stored as ["a","b"]. A missing answer clears the property.
                        if (data.TryGetValue(idQuestion, out object obj))
                        {
                            dynamic a = obj;
                           string x = JsonConvert.SerializeObject(a, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                node.SetPropertyValue(idAnswer, x);
                        }
                        else
                        {
                            SetEmptyValue(node, idAnswer);
                        }
                    }
                    else if (questionType == QuestionType.@object)
                    {
                        string idAnswer = q.AnswerId;
                        
                        if (q.MultiSelect == false)
                        {                            
                            if (data.TryGetValue(idQuestion, out object obj))
                            {
                                // Only the first element of the array is kept as the single
                                // selection. An empty array, or a value that is not an array,
                                // leaves the property unchanged.
                                if (obj is JArray types)
                                {
                                    if (types.First != null)
                                    {
                                        node.SetPropertyValue(idAnswer, types.First.ToString());
                                    }
                                }
                            }
                            else
                            {
                                SetEmptyValue(node, idAnswer);
                            }
                        }
                        else
                        {
                            // The collection is emptied before the answer is checked, so it ends
                            // up holding only objects named in the answer, or nothing if the
                            // question is absent.
                            INorvedexCollection filtercoll = node.GetCollection(idAnswer);
                            while (filtercoll.Item(1).Exists())
                                filtercoll.RemoveFirst();

                            if (data.TryGetValue(idQuestion, out object obj))
                            {
                                if (obj is JArray types)
                                {
                                    foreach (JToken type in types)
                                    {
                                        // Only scalar tokens are treated as object ids, and ids
                                        // that do not resolve to an existing object are skipped.
                                        if (type is JValue)
                                        {
                                            INorvedexObject obj2 = MgobjRoot.GetObjectFromId(type.ToString());
                                            if (obj2.Exists())
                                            {
                                                filtercoll.Add(obj2);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else if (questionType == QuestionType.file)
                    {
                        string idAnswer = q.AnswerId;
                        if (q.AllowMultiple == false)
                        {
                            // The file the property currently points to is looked up before it is
                            // overwritten, so it can be deleted once it has been replaced.
                            INorvedexObject fichierItem = MgobjRoot.GetObjectFromPath(node.GetPropertyValue(idAnswer));

                            if (data.TryGetValue(idQuestion, out object obj))
                            {
                                if (obj is JArray fichierArray)
                                {
                                    dynamic fileItem = fichierArray.First;
                                    if (fileItem != null)
                                    {
                                        // Each file entry is expected to carry its object path in
                                        // "content" and its display name in "name".
                                        string path = fileItem["content"].ToString();
                                        string name = fileItem["name"].ToString();
                                        INorvedexObject fichier = MgobjRoot.GetObjectFromPath(path);

                                        if (fichier.Exists())
                                        {
                                            node.SetPropertyValue(idAnswer, path);
                                            if (name != null)
                                            {
                                                // Only the last extension is removed:
                                                // "report.v2.pdf" becomes "report.v2", and "readme"
                                                // stays "readme".
                                                int extensionIndex = name.LastIndexOf(".");
                                                fichier.SetPropertyValue(Utilities.MA_ShortName, extensionIndex >= 0 ? name.Substring(0, extensionIndex) : name);
                                            }

                                        }

                                        // The old file is deleted only when the new one exists and
                                        // IsSameId reports a different object, so submitting the
                                        // same file again keeps it. If the new path does not
                                        // resolve, neither the property nor the old file changes.
                                        if (fichier.Exists() && fichierItem.Exists() && !Utilities.IsSameId(MgobjRoot, fichierItem.NorvedexUnnammedField(), fichier.NorvedexUnnammedField()))
                                        {
                                            fichierItem.Delete();
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // An absent answer means the file was removed: the old file object
                                // is deleted and the reference cleared.
                                if (fichierItem.Exists())
                                {
                                    fichierItem.Delete();
                                }
                                SetEmptyValue(node, idAnswer);
                            }

                        }
                        else
                        {
                            INorvedexCollection filtercoll = node.GetCollection(idAnswer);

                            // Snapshot of the files attached before this submission, taken before
                            // any new ones are added, so that replaced files can be found
                            // afterwards.
                            INorvedexCollection coll = MgobjRoot.GetSelection("");
                            coll.Insert(filtercoll);
                            List<string> liste = new List<string>();

                            if (data.TryGetValue(idQuestion, out object obj))
                            {
                                if (obj is JArray fichierArray)
                                {
                                    foreach (object o in fichierArray)
                                    {
                                        if (o is object f)
                                        {
                                            dynamic fileItem = o;
                                            INorvedexObject fichier = MgobjRoot.GetObjectFromPath(fileItem["content"].ToString());
                                            if (fichier.Exists())
                                            {
                                                filtercoll.Add(fichier);
                                                // Ids of the files kept by this answer; the cleanup
                                                // loop below compares against them.
                                                liste.Add(fichier.NorvedexUnnammedField());
                                            }
                                        }
                                        
                                    }
                                }
                            }

                            // Every previously attached file whose id is not in the new answer is
                            // deleted, including all of them when the question is absent from
                            // data.
                            foreach (INorvedexObject fichier in coll)
                            {
                                if (!liste.Contains(fichier.NorvedexUnnammedField()))
                                {
                                    fichier.Delete();
                                }
                            }
                        }


                    }
                    else if (questionType == QuestionType.text && q.InputType == InputType.date)
                    {
                        string idAnswer = q.AnswerId;
                        // Unlike the generic branch, a missing or unparsable date leaves the
                        // property unchanged instead of clearing it.
                        SetDateValue(node, data, idAnswer, idQuestion);
                    }
                    else if (questionType == QuestionType.panel)
                    {
                        // do nothing
                    }
                    else
                    {
                        // Remaining types, and questions with no type, store the submitted value
                        // as it is; a missing answer clears the property.
                        string idAnswer = q.AnswerId;
                        if (data.TryGetValue(idQuestion, out dynamic obj))
                        {
                            node.SetPropertyValue(idAnswer, obj);
                        }
                        else
                        {
                            SetEmptyValue(node, idAnswer);
                        }

                    }
                }
                // Reached only if no question threw.
                Content.IsOK = true;
            }
            catch (Exception e)
            {
                // The exception message goes both to the response and to the root's message
                // output; IsOK is left as it was.
                Content.Message = e.Message;
                MgobjRoot.PrintMessage(e.Message);
            }


        }

        /// <summary>
        /// Looks up the answer under the given key, which is the question id for plain text
        /// questions and the item name for multiple-text items. Only string values are parsed, and
        /// any value that cannot be parsed is ignored.
        /// </summary>
        private static void SetDateValue(INorvedexObject node, IDictionary<string, object> data, string answerId, string idQuestion)
        {
            if (data.TryGetValue(idQuestion, out object obj))
            {
                if (obj is string v1)
                {
                    // DateTime.TryParse uses the current culture, so which day/month order is
                    // accepted depends on the server settings.
                    if (DateTime.TryParse(v1, out DateTime dt))
                    {
                        // In a .NET custom format, '/' is replaced by the current culture's date
                        // separator.
                        node.SetPropertyValue(answerId, dt.ToString("dd/MM/yyyy"));
                    }
                }
            }
        }

        /// <summary>
        /// Writes an empty string, the value used across this class to clear an answer that was not
        /// submitted.
        /// </summary>
        private static void SetEmptyValue(INorvedexObject node, string answerId)
        {
            node.SetPropertyValue(answerId, "");
        }


        /// <summary>
        /// Matrix cells are typed by CellType, and ordinary questions by Type.
        /// </summary>
        private QuestionType? GetType(Question question)
        {
            if(IsMatrix)
            {
                return question.CellType;
            }
            else
            {
                return question.Type;
            }
        }

    }
}
