/*
 * Parses incoming text into a QuestionnaireInfo and dispatches on its Action string. The actions
 * build or save survey templates, build or save filled-in instances, list nodes, generate ids or
 * create business documents. Results go out through BuildResponse as a WebServiceResult JSON whose
 * Content is itself a JSON string of the ResponseContent. Template and instance work uses the
 * Serialize and Deserialize survey types together with a MappingInfo filled by a related-object
 * lookup. Writing steps run between Start and Stop or Abort calls on an undo collection object.
 * When the source's class matches the Work Paper id, CheckIfSourceIsWorkPaper first rewrites the
 * template id and row list, which puts the instance actions into matrix mode.
 */
using Jalririo.ApplicationServer.WebServices;
using Jalririo.Service.Questionnaire.Mapping;
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class Macro
    {
        /// <summary>
        /// Accepts two input forms. Text starting with "archivate" is split on commas and its
        /// second field is taken as the object id; for example "archivate,abc" archives object abc
        /// and leaves strOut empty. Any other text must be RequestModel JSON whose UserData is
        /// itself a QuestionnaireInfo JSON string.
        /// </summary>
        public void Generate(NorvedexRoot root, object ctx, string strIn, out string strOut)
        {
            INorvedexRoot realRoot = new RealNorvedexRoot(root);
            if (strIn.StartsWith("archivate"))
            {
                INorvedexObject norvedexObject = realRoot.GetObjectFromId(strIn.Split(',')[1]);
                if (norvedexObject.Exists())
                {
                    QuestionnaireArchive archive = new QuestionnaireArchive();
                    archive.Archivate(this, norvedexObject);
                    strOut = "";
                }
                else
                {
                    ResponseContent content = new ResponseContent { Message = "Invalid questionnaire id" };
                    strOut = BuildResponse("BadRequest", content);
                }
            }
            else
            {
                // The catch covers both the parsing and the whole CallMacro run, so an exception
                // inside any action is also reported as BadRequest with the message Invalid JSON.
                try
                {
                    RequestModel requestModel = JsonConvert.DeserializeObject<RequestModel>(strIn);
                    QuestionnaireInfo questionnaireInfo = JsonConvert.DeserializeObject<QuestionnaireInfo>(requestModel.UserData);
                    string json = CallMacro(realRoot, questionnaireInfo, out string strAnswer);
                    WebServiceResult webServiceResult = JsonConvert.DeserializeObject<WebServiceResult>(strAnswer);
                    // Unwraps the envelope, so strOut receives only the ResponseContent JSON
                    // string, not the full WebServiceResult.
                    strOut = webServiceResult.Content;
                }
                catch
                {
                    ResponseContent content = new ResponseContent { Message = "Invalid JSON" };
                    strOut = BuildResponse("BadRequest", content);
                }
            }
        }

        /// <summary>
        /// Works like the non-archive path of Generate, except that strIn is the QuestionnaireInfo
        /// JSON itself and strOut keeps the full envelope. The return value is CallMacro's text, or
        /// an empty string when parsing or the action throws.
        /// </summary>
        public string GetJson(NorvedexRoot root, object ctx, string strIn, out string strOut)
        {
            try
            {
                QuestionnaireInfo questionnaireInfo = JsonConvert.DeserializeObject<QuestionnaireInfo>(strIn);
                return CallMacro(new RealNorvedexRoot(root), questionnaireInfo, out strOut);
            }
            catch
            {
                ResponseContent content = new ResponseContent { Message = "Invalid JSON" };
                strOut = BuildResponse("BadRequest", content);
                return "";
            }
        }

        /// <summary>
        /// Returns text only for get_builder (the template JSON) and get_instance (a script). Every
        /// other action returns an empty string and reports only through strOut. An unknown Action,
        /// or get_nodes on an object that does not exist, leaves strOut empty as well.
        /// </summary>
        public string CallMacro(INorvedexRoot root, QuestionnaireInfo questionnaireInfo, out string strOut)
        {
            strOut = "";
            string strResult = "";
            // This check may overwrite IdQuestionnaireTemplate and Rows before the switch reads
            // them.
            if (questionnaireInfo.IdQuestionnaire != null)
            {
                CheckIfSourceIsWorkPaper(root, questionnaireInfo);
            }
            switch (questionnaireInfo.Action)
            {
                case "get_builder":
                    {
                        ResponseContent content = new ResponseContent();
                        INorvedexObject questTemplate = root.GetObjectFromId(questionnaireInfo.IdQuestionnaire);
                        if (questTemplate.Exists())
                        {
                            GenerateSurvey(questTemplate, content);
                            strOut = BuildResponse("None", content);
                            strResult = content.BuilderData;
                        }
                        else
                        {
                            content.Message = "No Questionnaire Template found with id " + questionnaireInfo.IdQuestionnaire;
                            strOut = BuildResponse("Error", content);
                        }
                    }
                    break;
                case "save_builder":
                    {
                        ResponseContent content = new ResponseContent();
                        string json = questionnaireInfo.BuilderData;
                        // A missing id means the builder JSON describes a new template. The flag
                        // only changes the name given to the undo collection in SaveSurvey.
                        bool bCreate = (questionnaireInfo.IdQuestionnaire == null) ? true : false;
                        SaveSurvey(root, json, content, bCreate);
                        string errorType = content.ErrorType;
                        // When saving set no error type, success is judged by whether an id was
                        // written back to content: an id gives None, no id gives Error.
                        if (string.IsNullOrEmpty(errorType))
                        {
                            errorType = content.IdQuestionnaire != null ? "None" : "Error";
                        }
                        strOut = BuildResponse(errorType, content);
                    }
                    break;
                case "get_instance":
                    {
                        ResponseContent content = new ResponseContent();
                        INorvedexObject mgobjSource = root.GetObjectFromPath(questionnaireInfo.IdQuestionnaire);
                        string rowsJson = questionnaireInfo.Rows;
                        string idQuestionnaireTemplate = questionnaireInfo.IdQuestionnaireTemplate;
                        // A non-empty Rows string lets the instance be built even when the path
                        // lookup finds no object, because matrix mode resolves each row object on
                        // its own.
                        if (mgobjSource.Exists() || !String.IsNullOrEmpty(rowsJson))
                        {
                            GenerateSurveyInstance(root, mgobjSource, rowsJson, idQuestionnaireTemplate, content);
                            strOut = BuildResponse("None", content);
                            // Builds a client script: the template JSON goes through
                            // JSON.stringify into a new Survey.Model assigned to window.survey,
                            // and the instance JSON becomes its data. Both values are inserted as
                            // raw JSON text.
                            strResult = "var json = JSON.stringify(" + content.BuilderData + ");\n\n window.survey = new Survey.Model(json);\n" +
                                         " survey.data = " + content.InstanceData + ";";
                        }
                        else
                        {
                            content.Message = "No questionnaire found with id " + questionnaireInfo.IdQuestionnaire;
                            strOut = BuildResponse("Error", content);
                        }
                    }
                    break;
                case "save_instance":
                    {
                        ResponseContent content = new ResponseContent();
                        INorvedexObject mgobjSource = root.GetObjectFromPath(questionnaireInfo.IdQuestionnaire);
                        string rowsJson = questionnaireInfo.Rows;
                        string idQuestionnaireTemplate = questionnaireInfo.IdQuestionnaireTemplate;
                        if (mgobjSource.Exists() || !String.IsNullOrEmpty(rowsJson))
                        {
                            string instanceJson = questionnaireInfo.InstanceData;
                            SaveSurveyInstance(root, mgobjSource, instanceJson, rowsJson, idQuestionnaireTemplate, content, questionnaireInfo);
                            strOut = BuildResponse("None", content);
                        }
                        else
                        {
                            content.Message = "No questionnaire with this id " + questionnaireInfo.IdQuestionnaire;
                            strOut = BuildResponse("Error", content);
                        }
                    }
                    break;
                case "generate_id":
                    {
                        ResponseContent content = new ResponseContent();
                        // A freshly generated id is converted to text with GetString64FromId and
                        // returned in GeneratedId.
                        content.GeneratedId = root.CurrentEnvironment.Toolkit.GetString64FromId(root.CurrentEnvironment.Toolkit.GenerateId());
                        strOut = BuildResponse("None", content);
                    }
                    break;
                case "get_nodes":
                    {
                        INorvedexObject metaAssessment = root.GetObjectFromPath(questionnaireInfo.IdQuestionnaire);
                        if (metaAssessment.Exists())
                        {
                            ResponseContent content = new ResponseContent();
                            // Lists the nodes of the related questionnaire or session whose
                            // progression is not C.
                            GetUnValidNodes(metaAssessment, ref content);
                            strOut = BuildResponse("None", content);
                        }
                    }
                    break;
                case "create_doc":
                    // Every document created in this action is grouped under one undo collection.
                    // On an exception Abort is invoked, and Stop is invoked afterwards in both
                    // cases.
                    INorvedexItem opc = root.CallFunction("~oeTN2v5z8z10[CreateUndoCollection]");
                    opc.InvokeMethod("Start", "Create Business Document");
                    try
                    {
                        // The wizard creates each document from a file path, so one empty
                        // temporary file is rewritten here and reused for every name.
                        string empty_file = System.IO.Path.GetTempPath() + "empty.txt";
                        System.IO.File.WriteAllText(empty_file, "");
                        INorvedexCollection docs = root.GetCollection(Utilities.MC_Business_Document);
                        ResponseContent content = new ResponseContent();
                        Dictionary<string, string> idList = new Dictionary<string, string>();
                        // InstanceData is read as a JSON array of document names. For example,
                        // ["Plan","Report"] creates two documents and returns
                        // {"Plan":id1,"Report":id2}. A repeated name makes Dictionary.Add throw,
                        // which lands in the catch and reports Invalid Data.
                        foreach (JToken item in JsonConvert.DeserializeObject<JArray>(questionnaireInfo.InstanceData))
                        {
                            string name = item.ToString();
                            INorvedexWizardContext wizardContext = docs.CallWizardContext("~GuX91iYt3z70[InstanceCreator]");
                            wizardContext.InvokePropertyPut("~vjh4n6oyFTKK[Localisation du fichier]", empty_file);
                            // The wizard's Create result is wrapped as an id and reopened through
                            // the root so that properties can be set on the new document.
                            NorvedexId idDoc = NorvedexId.Create(wizardContext.Create());

                            INorvedexObject doc = root.GetObjectFromId(idDoc);
                            doc.SetPropertyValue(Utilities.MA_ShortName, name);
                            idList.Add(name, doc.GetPropertyValue(Utilities.MA_IdAbs, "ASCII"));
                        }
                        content.InstanceData = JsonConvert.SerializeObject(idList);
                        content.IsOK = true;
                        strOut = BuildResponse("None", content);
                    }
                    catch
                    {
                        ResponseContent content = new ResponseContent { Message = "Invalid Data" };
                        strOut = BuildResponse("BadRequest", content);
                        opc.InvokeMethod("Abort");
                    }
                    opc.InvokeMethod("Stop");
                    break;
                default:
                    break;
            }

            return strResult;
        }

        /// <summary>
        /// Picks the node list according to the source's type. A node uses its first related
        /// questionnaire, or its first session when it has no questionnaire. A questionnaire or a
        /// session supplies its own nodes. Any other type, or a node with neither relation, yields
        /// the JSON text [].
        /// </summary>
        private void GetUnValidNodes(INorvedexObject mgobjSource, ref ResponseContent content)
        {
            string metaAssessmentContent = "[]";
            if (Utilities.IsTypeOf(mgobjSource, Utilities.MC_NODE))
            {
                INorvedexObject mgobjQuestionnaire = mgobjSource.GetCollection(Utilities.Query_GetQuestionnaire_From_Node).Item(1);
                if (mgobjQuestionnaire.Exists())
                {
                    metaAssessmentContent = BuildNodesJson(mgobjQuestionnaire.GetCollection(Utilities.Query_GetNodes_From_Questionnaire));
                }
                else
                {
                    INorvedexObject mgobjSession = mgobjSource.GetCollection(Utilities.MAE_Session).Item(1);
                    if (mgobjSession.Exists())
                    {
                        metaAssessmentContent = BuildNodesJson(mgobjSession.GetCollection(Utilities.MAE_Session_Nodes, 1));
                    }
                }
            }
            else if (Utilities.IsTypeOf(mgobjSource, Utilities.MC_QUESTIONNAIRE))
            {
                metaAssessmentContent = BuildNodesJson(mgobjSource.GetCollection(Utilities.Query_GetNodes_From_Questionnaire, 1));
            }
            else if (Utilities.IsTypeOf(mgobjSource, Utilities.MC_SESSION))
            {
                metaAssessmentContent = BuildNodesJson(mgobjSource.GetCollection(Utilities.MAE_Session_Nodes, 1));
            }
            content.Nodes = metaAssessmentContent;
        }

        /// <summary>
        /// Collects idAbs, name and progression for each node whose progression is not "C", the
        /// value UpdateNodeStatus writes after a valid save. It returns them as a JSON array of
        /// objects, and an empty collection gives [].
        /// </summary>
        private static string BuildNodesJson(INorvedexCollection mgcolNodes)
        {
            List<Dictionary<string, string>> nodes = new List<Dictionary<string, string>>();
            foreach (INorvedexObject node in mgcolNodes)
            {
                string nodeProgress = node.GetPropertyValue(Utilities.MA_Node_Progresssion, "ASCII");
                if (nodeProgress != "C")
                {
                    nodes.Add(new Dictionary<string, string> { { "idAbs", node.GetPropertyValue(Utilities.MA_IdAbs, "ASCII") },
                                                                 { "name", node.GetPropertyValue(Utilities.MA_ShortName, "ASCII") },
                                                                 { "progression", nodeProgress } });
                }
            }
            return JsonConvert.SerializeObject(nodes);
        }

        /// <summary>
        /// Acts only when the source's class matches the Work Paper id. The template id is taken
        /// from the first item of the source's collection under the same id that is later filtered
        /// for templates on the control. Without such an item, the search goes through the control
        /// of the source's first test activity and keeps the first template whose first motive
        /// matches the Testing Step id. With no match, IdQuestionnaireTemplate keeps its incoming
        /// value.
        /// </summary>
        private void CheckIfSourceIsWorkPaper(INorvedexRoot root, QuestionnaireInfo questionnaireInfo)
        {
            INorvedexObject mgobjSource = root.GetObjectFromId(questionnaireInfo.IdQuestionnaire);
            if (root.CurrentEnvironment.Toolkit.IsSameId(mgobjSource.ClassObject().NorvedexUnnammedField(), "~wXm3XanxE1CB[Work Paper]"))
            {
                INorvedexObject questTemplate = mgobjSource.GetCollection("~x6igaPFOUfhV[X]").Item(1);
                if (questTemplate.Exists())
                {
                    questionnaireInfo.IdQuestionnaireTemplate = questTemplate.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");
                }
                else
                {
                    INorvedexObject testActivity = mgobjSource.GetCollection("~lFZ1vIX4HHXS[Test Activity]").Item(1);
                    if (testActivity.Exists())
                    {
                        INorvedexObject controlObject = testActivity.GetCollection("~bDZ11ab4HbkX[Control]").Item(1);
                        if (controlObject.Exists())
                        {
                            foreach (INorvedexObject questTemplates in controlObject.GetCollection("~x6igaPFOUfhV[X]").Filter(Utilities.MC_QUESTIONNAIRE_TEMPLATE))
                            {
                                INorvedexObject motive = questTemplates.GetCollection(Utilities.MAE_System_Questionning_Motive).Item(1);
                                if (Utilities.IsSameId(root, motive.NorvedexUnnammedField(), "~DX0EBb3NHvbV[Testing Step]"))
                                {
                                    questionnaireInfo.IdQuestionnaireTemplate = questTemplates.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");
                                    break;
                                }
                            }
                        }
                    }
                }
                // Rows is rebuilt from the source's item collection, which is indexed from 1, as a
                // JSON array of quoted IdAbs values. Two items with ids a1 and b2 give
                // ["a1","b2"], and no items give [].
                INorvedexCollection controlItems = mgobjSource.GetCollection("~8K6wUflKHX4U[Item]");
                string[] rows = new string[controlItems.Count];
                for (int count = 0; count < controlItems.Count; count++)
                {
                    rows[count] = "\"" + controlItems.Item(count + 1).GetPropertyValue(Utilities.MA_IdAbs, "ASCII") + "\"";
                }
                questionnaireInfo.Rows = "[" + String.Join(",", rows) + "]";
            }
        }

        /// <summary>
        /// Serializes twice: content first becomes a JSON string, which is stored as the Content of
        /// a WebServiceResult that is serialized again. Null members are omitted at both levels, so
        /// readers must parse Content a second time, as Generate does.
        /// </summary>
        private string BuildResponse(string errorType, ResponseContent content)
        {
            return JsonConvert.SerializeObject(new WebServiceResult
            {
                ErrorType = errorType,
                Content = JsonConvert.SerializeObject(content, Formatting.None,
                                                            new JsonSerializerSettings
                                                            {
                                                                NullValueHandling = NullValueHandling.Ignore
                                                            })
            }, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            }
            );
        }

        /// <summary>
        /// Does nothing when the object is null or is not a questionnaire template, leaving content
        /// as the caller made it. get_builder still answers with error type None in that case.
        /// </summary>
        public void GenerateSurvey(INorvedexObject mgobjQuestTemplate, ResponseContent content)
        {
            if (mgobjQuestTemplate != null && Utilities.IsTypeOf(mgobjQuestTemplate, Utilities.MC_QUESTIONNAIRE_TEMPLATE))
            {
                MappingInfo mappingInfo = new MappingInfo(false, false, null, null);
                var surveyService = new SerializeSurvey();
                surveyService.Serialize(mgobjQuestTemplate, mappingInfo, content);
            }
        }

        /// <summary>
        /// Starts the undo collection before requesting the privilege with the Wait=5000 option.
        /// Only when that call returns true is the privilege left and the builder JSON
        /// deserialized. The collection then ends with Stop when content.IsOK is true, or with
        /// Abort otherwise.
        /// </summary>
        public void SaveSurvey(INorvedexRoot root, string json, ResponseContent content, bool bCreate)
        {
            DeserializeSurvey surveyService = new DeserializeSurvey();
            INorvedexItem opc = root.CallFunction("~oeTN2v5z8z10[CreateUndoCollection]");
            string sOPCName = bCreate ? "Create Questionnaire Template" : "Update Questionnaire Template";
            opc.InvokeMethod("Start", sOPCName);
            if (root.CallFunctionValue("EnterPrivilege", "Update Questionnaire Template@@@Wait=5000"))
            {
                root.CallFunction("LeavePrivilege");
                surveyService.Deserialize(json, root, content);
                if (content.IsOK)
                {
                    opc.InvokeMethod("Stop");
                }
                else
                {
                    opc.InvokeMethod("Abort");
                }
            }
        }

        /// <summary>
        /// Fills content with the template and the answers for a source. A questionnaire with
        /// status C is served from its archive when the user option is "1" and isArchive is true.
        /// Whenever content.IsOK is still false after that, the template is serialized and the
        /// answers are read from the node or from each row object.
        /// </summary>
        public void GenerateSurveyInstance(INorvedexRoot root, INorvedexObject mgobjSource, string rowsJson, string idQuestionnaireTemplate, ResponseContent content, bool isArchive = true)
        {
            // A non-empty rowsJson selects matrix mode and must parse as a JSON array of object
            // paths.
            MappingInfo mappingInfo = new MappingInfo
            {
                IsMatrix = !String.IsNullOrEmpty(rowsJson),
                Rows = !String.IsNullOrEmpty(rowsJson) ? JsonConvert.DeserializeObject<JArray>(rowsJson) : null,
                IsInstance = true
            };
            Utilities.GetQuestionnaireRelatedObjects(mgobjSource, ref mappingInfo, idQuestionnaireTemplate);
            string sStatus = "";
            if (mappingInfo.Questionnaire != null && mappingInfo.Questionnaire.Exists())
            {
                sStatus = mappingInfo.Questionnaire.GetPropertyValue(Utilities.MA_QuestionnaireStatus, "ASCII");
                if ((root.CurrentEnvironment.GetUserOption("Filter", "Display closed questionnaires based on archived snapshot at the time of questionnaire closure") == "1") && isArchive && (sStatus == "C"))
                {
                    QuestionnaireArchive archive = new QuestionnaireArchive();
                    archive.Serialize(mappingInfo.Questionnaire, mgobjSource.GetPropertyValue(Utilities.MA_IdAbs, "ASCII"), content);
                }
            }
            if (!content.IsOK)
            {
                if (mappingInfo.QuestionnaireTemplate != null && mappingInfo.QuestionnaireTemplate.Exists())
                {
                    // Status D marks the template serialization as in delegation. Any other status
                    // leaves it false, including the empty status used when no questionnaire was
                    // found.
                    mappingInfo.InDelegation = (sStatus == "D");
                    var surveyService = new SerializeSurvey();
                    surveyService.Serialize(mappingInfo.QuestionnaireTemplate, mappingInfo, content);
                    if (content.IsOK)
                    {
                        SerializeSurveyInstance serializeInstance = new SerializeSurveyInstance();
                        if (mappingInfo.IsMatrix)
                        {
                            Dictionary<string, object> rowsSerializationResult = new Dictionary<string, object>();
                            // Rows whose path resolves to no object are skipped. Each serialized
                            // row is keyed by the row object's IdAbs, and all rows sit under the
                            // single MATRIX_NAME key, giving {MATRIX_NAME: {idAbs: rowData}}.
                            foreach (var row in mappingInfo.Rows)
                            {
                                INorvedexObject questionnaireSource = root.GetObjectFromPath(row.ToString());
                                if (questionnaireSource.Exists())
                                {
                                    var serialization = serializeInstance.Serialize(questionnaireSource, surveyService, true, content);
                                    rowsSerializationResult.Add(questionnaireSource.GetPropertyValue(Utilities.MA_IdAbs, "ASCII"), serialization);
                                }
                            }
                            var serializationResult = new Dictionary<string, object>
                            {
                                { Utilities.MATRIX_NAME, rowsSerializationResult }
                            };
                            content.InstanceData = JsonConvert.SerializeObject(serializationResult, Formatting.None,
                                                                                new JsonSerializerSettings
                                                                                {
                                                                                    NullValueHandling = NullValueHandling.Ignore
                                                                                });
                        }
                        else
                        {
                            // Non-matrix answers are read from the node found by the
                            // related-object lookup.
                            serializeInstance.Serialize(mappingInfo.Node, surveyService, false, content);
                        }
                    }
                }
                else
                {
                    content.Message = "No questionnaire template found";
                }
            }
        }

        /// <summary>
        /// Runs only when the privilege call succeeds; otherwise content is marked not OK with a
        /// retry message. With non-empty answer JSON and an update mode other than StatusOnly, the
        /// answers are written and then the node status. With empty JSON or StatusOnly, only the
        /// node status changes.
        /// </summary>
        public void SaveSurveyInstance(INorvedexRoot root, INorvedexObject mgobjSource, string json, string rowsJson, string idQuestionnaireTemplate, ResponseContent content, QuestionnaireInfo questionnaireInfo)
        {
            if (root.CallFunctionValue("EnterPrivilege", "Update Questionnaire@@@Wait=5000"))
            {
                root.CallFunction("LeavePrivilege");
                MappingInfo mappingInfo = new MappingInfo
                {
                    IsMatrix = !String.IsNullOrEmpty(rowsJson),
                    Rows = !String.IsNullOrEmpty(rowsJson) ? JsonConvert.DeserializeObject<JArray>(rowsJson) : null,
                    IsInstance = true,
                    InDelegation = false
                };
                Utilities.GetQuestionnaireRelatedObjects(mgobjSource, ref mappingInfo, idQuestionnaireTemplate);
                if (!string.IsNullOrEmpty(json) && questionnaireInfo.UpdateMode != UpdateMode.StatusOnly)
                {
                    // The template is serialized first, and the same surveyService instance is
                    // handed to the deserializer. Nothing is written when that serialization
                    // leaves content.IsOK false.
                    var surveyService = new SerializeSurvey();
                    surveyService.Serialize(mappingInfo.QuestionnaireTemplate, mappingInfo, content);
                    if (content.IsOK)
                    {
                        INorvedexItem opc = root.CallFunction("~oeTN2v5z8z10[CreateUndoCollection]");
                        opc.InvokeMethod("Start", "Update Questionnaire");
                        DeserializeSurveyInstance deserializeInstance = new DeserializeSurveyInstance();
                        if (mappingInfo.IsMatrix)
                        {
                            // Matrix JSON is expected as {MATRIX_NAME: {rowId: {field: value}}}.
                            // DateParseHandling.None keeps date-like strings as strings instead of
                            // turning them into DateTime values. Rows that are absent from the
                            // JSON, or whose id resolves to no object, are skipped.
                            Dictionary<string, Dictionary<string, Dictionary<string, object>>> instanceObject = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, object>>>>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                            if (instanceObject.TryGetValue(Utilities.MATRIX_NAME, out Dictionary<string, Dictionary<string, object>> matrixObject))
                            {
                                foreach (var row in mappingInfo.Rows)
                                {
                                    if (matrixObject.TryGetValue(row.ToString(), out Dictionary<string, object> rowObject))
                                    {
                                        INorvedexObject questionnaireSource = root.GetObjectFromId(row.ToString());
                                        if (questionnaireSource.Exists())
                                        {
                                            deserializeInstance.Deserialize(rowObject, surveyService, questionnaireSource, true, content);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Plain answers arrive as one flat object, which is applied to the
                            // node.
                            Dictionary<string, object> instanceObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                            deserializeInstance.Deserialize(instanceObject, surveyService, mappingInfo.Node, false, content);
                        }
                        if (content.IsOK)
                        {
                            UpdateNodeStatus(mappingInfo, questionnaireInfo, ref content);
                        }
                        // The undo collection ends with Stop only when both the answer write and
                        // the status update left content.IsOK true.
                        if (content.IsOK)
                        {
                            opc.InvokeMethod("Stop");
                        }
                        else
                        {
                            opc.InvokeMethod("Abort");
                        }
                    }
                }
                else
                {
                    UpdateNodeStatus(mappingInfo, questionnaireInfo, ref content);
                }
            }
            else
            {
                content.IsOK = false;
                content.Message = "Cannot Save please retry";
            }
        }

        private void UpdateNodeStatus(MappingInfo mappingInfo, QuestionnaireInfo questionnaireInfo, ref ResponseContent content)
        {
            if (mappingInfo.Node != null)
            {
                if (questionnaireInfo.IsValid)
                {
                    mappingInfo.Node.SetPropertyValue(Utilities.MA_Node_Progresssion, "C");
                }
                else
                {
                    mappingInfo.Node.SetPropertyValue(Utilities.MA_Node_Progresssion, "I");
                }
                content.IsOK = true;
            }
        }
    }
}
