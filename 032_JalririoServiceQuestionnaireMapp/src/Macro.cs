/*
 * Handles JSON requests from a web service or web client and dispatches on the action field. The
 * actions build a survey definition from a questionnaire template, save a template, render or save
 * answers for a questionnaire instance, generate an id, list unfinished nodes, or create
 * documents. Each request is parsed into QuestionnaireInfo. When the source object belongs to the
 * class checked in CheckIfSourceIsWorkPaper, its template id and rows are rewritten. One branch
 * then fills a ResponseContent, and BuildResponse wraps it into strOut. Saving a template, saving
 * answer data and creating documents run inside an undo collection, which is stopped on success
 * and aborted on failure.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using global::Norvedex.Macro.API;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Contain method which will be called from webservice
    /// </summary>
    public class Macro
    {
        /// <summary>
        /// Method which will be called from webservice
        /// </summary>
        public void Generate(NorvedexRoot root, object ctx, string strIn, out string strOut)
        {
            // Both entry points wrap the platform root so CallMacro works against the INorvedexRoot
            // interface; Generate drops the JavaScript string and returns only strOut.
            this.CallMacro(new RealNorvedexRoot(root), strIn, out strOut);
        }

        /// <summary>
        /// Called from WebClient
        /// </summary>
        public string GetJson(NorvedexRoot root, object ctx, string strIn, out string strOut)
        {
            // ctx is not used by either entry point; GetJson hands the JavaScript from CallMacro
            // back to its caller.
            return this.CallMacro(new RealNorvedexRoot(root), strIn, out strOut);
        }

        /// <summary>
        /// Method called from both NorvedexRoot and INorvedexRoot
        /// </summary>
        /// <returns>Javascript code to execute on client side</returns>
        public string CallMacro(INorvedexRoot root, string strIn, out string strOut)
        {
            // Initialize output parameteres
            strOut = "";
            // jsCode stays empty for every action except get_builder and get_instance; for an
            // action no case matches, strOut stays empty too.
            string jsCode = "";

            // Deserialize Json string
            QuestionnaireInfo questionnaireInfo;
            try
            {
                // Malformed JSON throws here. The catch turns the failure into a BadRequest
                // response and returns no JavaScript, so the switch is never reached.
                questionnaireInfo = JsonConvert.DeserializeObject<QuestionnaireInfo>(strIn);
            }
            catch
            {
                var content = new ResponseContent { Message = "Invalid JSON" };
                strOut = this.BuildResponse("BadRequest", content);
                return "";
            }

            // In the repository the work paper object is the same as a Questionnaire instance
            // if the source is a work paper, we need get the questionnaire instance info
            if (questionnaireInfo.IdQuestionnaire != null)
            {
                // Runs before the switch so that every action sees the possibly rewritten
                // IdQuestionnaireTemplate and Rows.
                this.CheckIfSourceIsWorkPaper(root, questionnaireInfo);
            }

            // Depending on action, initialize variables
            switch (questionnaireInfo.Action)
            {
                case "get_builder":
                    {
                        var content = new ResponseContent();

                        // We want to generate a survey
                        INorvedexObject mgobjQuestTemplate = root.GetObjectFromId(questionnaireInfo.IdQuestionnaire);
                        if (mgobjQuestTemplate.Exists())
                        {
                            this.GenerateSurvey(mgobjQuestTemplate, content);

                            // Build web service result
                            strOut = this.BuildResponse("None", content);

                            // Set JS code to execute to show the survey
                            jsCode = content.BuilderData;
                        }
                        else
                        {
                            content.Message = "No Questionnaire Template found with id " + questionnaireInfo.IdQuestionnaire;
                            strOut = this.BuildResponse("Error", content);
                        }

                        break;
                    }

                case "save_builder":
                    {
                        var content = new ResponseContent();
                        string json = questionnaireInfo.BuilderData;
                        // Only a null IdQuestionnaire means create; any other value, even an empty
                        // string, means update.
                        bool bCreate = (questionnaireInfo.IdQuestionnaire == null) ? true : false;

                        // Save the questionnaire template
                        this.SaveSurvey(root, json, content, bCreate);

                        // Report back Id of created Questionnaire template
                        string errorType = content.ErrorType;
                        if (string.IsNullOrEmpty(errorType))
                        {
                            // When the deserializer sets no error type, success is judged by
                            // whether it filled in an id. A save that yields an IdQuestionnaire
                            // answers None, and one that leaves it null answers Error.
                            errorType = (content.IdQuestionnaire != null) ? "None" : "Error";
                        }

                        strOut = this.BuildResponse(errorType, content);
                        break;
                    }

                case "get_instance":
                    {
                        var content = new ResponseContent();

                        // We want a survey instance
                        INorvedexObject mgobjSource = root.GetObjectFromPath(questionnaireInfo.IdQuestionnaire);
                        string rows = questionnaireInfo.Rows;
                        string idQuestionnaireTemplate = questionnaireInfo.IdQuestionnaireTemplate;
                        // A row list alone is enough even when the source object does not exist,
                        // because matrix mode reads each row object separately;
                        // CheckIfSourceIsWorkPaper may have supplied that list.
                        if (mgobjSource.Exists() || !string.IsNullOrEmpty(rows))
                        {
                            this.GenerateSurveyInstance(root, mgobjSource, rows, idQuestionnaireTemplate, content);

                            // Build web service result
                            strOut = this.BuildResponse("None", content);

                            // Set JS code to execute to show the survey
                            jsCode = "var json = JSON.stringify(" + content.BuilderData + ");\n\n window.survey = new Survey.Model(json);\n" + " survey.data = " + content.InstanceData + ";";
                        }
                        else
                        {
                            content.Message = "No questionnaire found with id " + questionnaireInfo.IdQuestionnaire;
                            strOut = this.BuildResponse("Error", content);
                        }

                        break;
                    }

                case "save_instance":
                    {
                        var content = new ResponseContent();

                        // We want a survey instance
                        INorvedexObject mgobjSource = root.GetObjectFromPath(questionnaireInfo.IdQuestionnaire);
                        string rows = questionnaireInfo.Rows;
                        string idQuestionnaireTemplate = questionnaireInfo.IdQuestionnaireTemplate;

                        if (mgobjSource.Exists() || !string.IsNullOrEmpty(rows))
                        {
                            string json = questionnaireInfo.InstanceData;
                            // The whole request is passed along so that SaveSurveyInstance can
                            // read UpdateMode and IsValid.
                            this.SaveSurveyInstance(root, mgobjSource, json, rows, idQuestionnaireTemplate, content, questionnaireInfo);

                            // Build web service result
                            strOut = this.BuildResponse("None", content);
                        }
                        else
                        {
                            content.Message = "No questionnaire with this id " + questionnaireInfo.IdQuestionnaire;
                            strOut = this.BuildResponse("Error", content);
                        }

                        break;
                    }

                case "generate_id":
                    {
                        // The generated id is converted to its string64 form before it is
                        // returned.
                        strOut = this.BuildResponse("None", new ResponseContent { GeneratedId = root.CurrentEnvironment.Toolkit.GetString64FromId(root.CurrentEnvironment.Toolkit.GenerateId()) });
                        break;
                    }

                case "get_nodes":
                    {
                        INorvedexObject source = root.GetObjectFromPath(questionnaireInfo.IdQuestionnaire);
                        if (source.Exists())
                        {
                            var content = new ResponseContent();
                            // A ResponseContent is built only in this branch, so a source that
                            // does not exist leaves strOut empty for this action.
                            this.GetUnValidNodes(source, ref content);
                            strOut = this.BuildResponse("None", content);
                        }
                        break;
                    }

                case "create_doc":
                    {
                        // Create undo operation
                        INorvedexItem mgitUndo = root.CallFunction("~oeTN2v5z8z10[CreateUndoCollection]");
                        mgitUndo.InvokeMethod("Start", new object[] { "Create Business Document" });

                        try
                        {
                            // Create empty temporary file
                            string filePath = Path.GetTempPath() + "empty.txt";
                            File.WriteAllText(filePath,"");

                            // Create Item with...
                            INorvedexCollection mgcolDocuments = root.GetCollection(Utilities.MC_Business_Document);

                            var content = new ResponseContent();
                            var instanceData = new Dictionary<string, string>();
                            // InstanceData is read as a JSON array of names. For example,
                            // ["A","B"] creates two documents and returns an object that maps "A"
                            // and "B" to each new document's IdAbs.
                            foreach(var name in JsonConvert.DeserializeObject<JArray>(questionnaireInfo.InstanceData))
                            {
                                string documentName = name.ToString();

                                var creationContext = mgcolDocuments.CallWizardContext("~GuX91iYt3z70[InstanceCreator]");
                                creationContext.InvokePropertyPut("~vjh4n6oyFTKK[Localisation du fichier]", new object[] { filePath });
                                NorvedexId id = NorvedexId.Create(creationContext.Create());

                                INorvedexObject newDoc = root.GetObjectFromId(id);
                                newDoc.SetPropertyValue(Utilities.MA_ShortName,documentName);

                                // A repeated name makes Add throw. Like malformed JSON, that lands
                                // in the catch, which answers BadRequest and aborts the undo
                                // covering the documents already created in this loop.
                                instanceData.Add(documentName, newDoc.GetPropertyValue(Utilities.MA_IdAbs));
                            }
                            content.InstanceData = JsonConvert.SerializeObject(instanceData);
                            strOut = this.BuildResponse("None", content);
                        }
                        catch
                        {
                            var content = new ResponseContent { Message = "Invalid Data" };
                            strOut = this.BuildResponse("BadRequest", content);

                            // Cancel undo operation
                            mgitUndo.InvokeMethod("Abort");
                        }

                        // Close undo operation
                        mgitUndo.InvokeMethod("Stop");
                        break;
                    }
            }

            return jsCode;
        }

        private void GetUnValidNodes(INorvedexObject mgobjSource, ref ResponseContent content)
        {
            string jsonNodes = "[]";
            // The node list comes from a different place depending on class. A node uses the first
            // questionnaire its query returns, or failing that its first session. A questionnaire
            // or a session is read directly. Any other class, or a node with neither, leaves "[]".
            if (Utilities.IsTypeOf(mgobjSource, Utilities.MC_NODE))
            {
                // Item(1) takes the first member; collections here are 1-based, as the row loop's
                // i + 1 also shows.
                INorvedexObject questionnaire = mgobjSource.GetCollection(Utilities.Query_GetQuestionnaire_From_Node).Item(1);
                if (questionnaire.Exists())
                {
                    jsonNodes = BuildNodesJson(questionnaire.GetCollection(Utilities.Query_GetNodes_From_Questionnaire));
                }
                else
                {
                    INorvedexObject session = mgobjSource.GetCollection(Utilities.MAE_Session).Item(1);
                    if (session.Exists())
                    {
                        jsonNodes = BuildNodesJson(session.GetCollection(Utilities.MAE_Session_Nodes));
                    }
                }
            }
            else if (Utilities.IsTypeOf(mgobjSource, Utilities.MC_QUESTIONNAIRE))
            {
                jsonNodes = BuildNodesJson(mgobjSource.GetCollection(Utilities.Query_GetNodes_From_Questionnaire));
            }
            else if (Utilities.IsTypeOf(mgobjSource, Utilities.MC_SESSION))
            {
                jsonNodes = BuildNodesJson(mgobjSource.GetCollection(Utilities.MAE_Session_Nodes));
            }

            content.Nodes = jsonNodes;
        }

        private static string BuildNodesJson(INorvedexCollection mgcolNodes)
        {
            var result = new List<Dictionary<string, string>>();
            foreach (INorvedexObject node in mgcolNodes)
            {
                string progression = node.GetPropertyValue(Utilities.MA_Node_Progresssion);
                if (progression != "C")
                {
                    result.Add(new Dictionary<string, string>
                               {
                                   { "idAbs", node.GetPropertyValue(Utilities.MA_IdAbs) },
                                   { "name", node.GetPropertyValue(Utilities.MA_ShortName) },
                                   { "progression", progression }
                               });
                }
            }

            // Each entry is a JSON object with idAbs, name and progression strings.
            return JsonConvert.SerializeObject(result);
        }

        private void CheckIfSourceIsWorkPaper(INorvedexRoot root, QuestionnaireInfo questionnaireInfo)
        {
            INorvedexObject mgobjSource = root.GetObjectFromId(questionnaireInfo.IdQuestionnaire);

            // If source is a work paper...
            if (root.CurrentEnvironment.Toolkit.IsSameId(mgobjSource.ClassObject().NorvedexUnnammedField(), "~wXm3XanxE1CB[Work Paper]"))
            {
                // Set the template id
                INorvedexObject mgobjAssessed = mgobjSource.GetCollection("~x6igaPFOUfhV[X]").Item(1);

                // The template id comes from the first object in the source's first linked
                // collection. Failing that, it comes from the same link on the first control of
                // the first test activity. If neither exists, IdQuestionnaireTemplate keeps its
                // value from the request.
                if (mgobjAssessed.Exists())
                { 
                    questionnaireInfo.IdQuestionnaireTemplate = mgobjAssessed.GetPropertyValue(Utilities.MA_IdAbs);
                }
                else
                {
                    // Try get X object from test control if possible
                    INorvedexObject testActivity = mgobjSource.GetCollection("~lFZ1vIX4HHXS[Test Activity]").Item(1);
                    if (testActivity.Exists())
                    {
                        INorvedexObject control = testActivity.GetCollection("~bDZ11ab4HbkX[Control]").Item(1);
                        if (control.Exists())
                        {
                            mgobjAssessed = control.GetCollection("~x6igaPFOUfhV[X]").Item(1);
                            if (mgobjAssessed.Exists())
                            {
                                questionnaireInfo.IdQuestionnaireTemplate = mgobjAssessed.GetPropertyValue(Utilities.MA_IdAbs);
                            }
                        }
                    }
                }

                // Set Rows
                INorvedexCollection mgcolRows = mgobjSource.GetCollection("~8K6wUflKHX4U[Item]");
                // The JSON array text is built by hand using 1-based Item indexes. Rows with ids A
                // and B give ["A","B"]. No rows give "[]", which is not empty, so the instance
                // actions still take matrix mode, with zero rows.
                var asItems = new string[mgcolRows.Count];
                for (int i = 0; i < mgcolRows.Count; i++)
                {
                    asItems[i] = "\"" + mgcolRows.Item(i + 1).GetPropertyValue(Utilities.MA_IdAbs) + "\"";
                }
                questionnaireInfo.Rows = "[" + string.Join(",", asItems) + "]";
            }
        }

        /// <summary>
        /// Serialize the web service result object
        /// </summary>
        /// <returns>Serialized web service result object</returns>
        private string BuildResponse(string errorType, ResponseContent content)
        {
            // Content is serialized first and stored as a string, so the result is JSON whose
            // content member holds JSON text and must be parsed twice. Null members are dropped at
            // both levels.
            var warappedResult = new WebServiceResult
            {
                ErrorType = errorType,
                Content = JsonConvert.SerializeObject(content, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })
            };

            return JsonConvert.SerializeObject(warappedResult, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Generate the Survey
        /// </summary>
        /// <param name="mgobjQuestTemplate">Questionnaire Template</param>
        public void GenerateSurvey(INorvedexObject mgobjQuestTemplate, ResponseContent content)
        {
            // A null object, or one not of the template class, leaves content unchanged, and
            // get_builder still answers None.
            if (mgobjQuestTemplate != null && Utilities.IsTypeOf(mgobjQuestTemplate, Utilities.MC_QUESTIONNAIRE_TEMPLATE))
            {
                // Builder mode: not in delegation, not an instance, and no assessed object or
                // node.
                var mappingInfo = new MappingInfo(false, false, null, null);
                var ss = new SerializeSurvey();
                ss.Serialize(mgobjQuestTemplate, mappingInfo, content);
            }
        }

        /// <summary>
        /// Save the survey to Jalririo data model
        /// </summary>
        /// <param name="json">Survey in Json format</param>
        /// <param name="bCreate">Create new Questionnaire Template</param>
        public void SaveSurvey(INorvedexRoot root, string json, ResponseContent content, bool bCreate)
        {
            var ss = new DeserializeSurvey();

            // Create undo operation
            INorvedexItem mgitUndo = root.CallFunction("~oeTN2v5z8z10[CreateUndoCollection]");
            string undoList = bCreate ? "Create Questionnaire Template" : "Update Questionnaire Template";
            mgitUndo.InvokeMethod("Start", new object[] { undoList });
            // The privilege is entered after the undo starts and left after it closes. Whether the
            // undo is stopped or aborted depends only on the IsOK flag the deserializer sets.
            root.CallFunction("EnterPrivilege", "Update Questionnaire Template");

            ss.Deserialize(json, root, content);
            if (content.IsOK == true)
            {
                // Close undo collection
                mgitUndo.InvokeMethod("Stop");
            }
            else
            {
                // Cancel undo operation
                mgitUndo.InvokeMethod("Abort");
            }

            root.CallFunction("LeavePrivilege");
        }

        public void GenerateSurveyInstance(INorvedexRoot root, INorvedexObject mgobjSource, string rowsJson, string idQuestionnaireTemplate, ResponseContent content)
        {
            // A non-empty rows string switches on matrix mode and must parse as a JSON array.
            // GetQuestionnaireRelatedObjects then fills in the related objects from the source.
            var mappingInfo = new MappingInfo
            {
                IsMatrix = !(string.IsNullOrEmpty(rowsJson)),
                Rows = !(string.IsNullOrEmpty(rowsJson)) ? JsonConvert.DeserializeObject<JArray>(rowsJson) : null, 
                IsInstance = true
            };

            // Get related objects
            Utilities.GetQuestionnaireRelatedObjects(mgobjSource, ref mappingInfo, idQuestionnaireTemplate);
            if (mappingInfo.Questionnaire!= null && mappingInfo.Questionnaire.Exists())
            {
                // Delegation is on only when the questionnaire status is exactly "D"; without a
                // questionnaire it stays false.
                mappingInfo.InDelegation = (mappingInfo.Questionnaire.GetPropertyValue(Utilities.MA_QuestionnaireStatus) == "D");
            }

            if(mappingInfo.QuestionnaireTemplate != null && mappingInfo.QuestionnaireTemplate.Exists())
            {
                // First Generate the survey
                var ss = new SerializeSurvey();
                // The template is serialized first because the instance serializer takes this
                // SerializeSurvey as input; if serialization fails, no answers are read.
                ss.Serialize(mappingInfo.QuestionnaireTemplate, mappingInfo, content);

                // If survey property is OK, generate survey instance
                if (content.IsOK == true)
                {
                    var serializer = new SerializeSurveyInstance();
                    if (mappingInfo.IsMatrix)
                    {
                        var rows = new Dictionary<string, object>();
                        foreach (var row in mappingInfo.Rows)
                        {
                            // Rows whose object does not exist are skipped. Answers are keyed by
                            // each row's IdAbs under MATRIX_NAME, giving {MATRIX_NAME: {rowId:
                            // {...}}}.
                            INorvedexObject rowObject = root.GetObjectFromPath(row.ToString());
                            if (rowObject.Exists())
                            {
                                IDictionary<string, object> result = serializer.Serialize(rowObject, ss, true, content);
                                rows.Add(rowObject.GetPropertyValue(Utilities.MA_IdAbs), result);
                            }
                        }

                        var matrix = new Dictionary<string, object> { { Utilities.MATRIX_NAME, rows } };
                        content.InstanceData = JsonConvert.SerializeObject(matrix, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    }
                    else
                    {
                        // In single-node mode the serializer's return value is not used; content
                        // is passed instead.
                        serializer.Serialize(mappingInfo.Node, ss, false, content);
                    }
                }
            }
            else
            {
                // Only Message is set; IsOK keeps its value, and get_instance still answers None.
                content.Message = "No questionnaire template found";
            }
        }

        public void SaveSurveyInstance(INorvedexRoot root, INorvedexObject mgobjSource, string json, string rowsJson, string idQuestionnaireTemplate, ResponseContent content, QuestionnaireInfo questionnaireInfo)
        {
            const int Wait = 5000;
            // The privilege request carries a wait of 5000 after the @@@ separator. If it cannot
            // be entered, nothing is read or written and the client is asked to retry.
            string privilege = @"Update Questionnaire" + @"@@@" + "Wait=" + Wait;
            bool priviledgeEntered = root.CallFunctionValue("EnterPrivilege", privilege);
            if (priviledgeEntered)
            {
                try
                {
                var mappingInfo = new MappingInfo
                {
                    IsMatrix = !(string.IsNullOrEmpty(rowsJson)),
                    Rows = !(string.IsNullOrEmpty(rowsJson)) ? JsonConvert.DeserializeObject<JArray>(rowsJson) : null,
                    IsInstance = true,
                    InDelegation = false
                };

                Utilities.GetQuestionnaireRelatedObjects(mgobjSource, ref mappingInfo, idQuestionnaireTemplate);
                
                // Answers are written only when json is present and UpdateMode is not StatusOnly.
                // Otherwise only the node progression changes, outside any undo.
                if (!string.IsNullOrEmpty(json) && questionnaireInfo.UpdateMode != UpdateMode.StatusOnly)
                {
                    // First build survey to serialize
                    var ss = new SerializeSurvey();
                    // This also builds the SerializeSurvey that the deserializer needs. If it
                    // fails, no undo is opened and the node status is not updated.
                    ss.Serialize(mappingInfo.QuestionnaireTemplate, mappingInfo, content);

                    if (content.IsOK == true)
                    {
                        // Create undo operation
                        INorvedexItem mgitUndo = root.CallFunction("~oeTN2v5z8z10[CreateUndoCollection]");
                        string undoList = "Update Questionnaire";
                        mgitUndo.InvokeMethod("Start", new object[] { undoList });
                        try
                        {

                        // Deserialize
                        var serializer = new DeserializeSurveyInstance();

                        if (mappingInfo.IsMatrix)
                        {
                            // Matrix json has the shape {MATRIX_NAME: {rowId: {question: value}}}.
                            // Listed rows absent from the json, or whose object does not exist,
                            // are skipped. Row ids are resolved here with GetObjectFromId, not
                            // GetObjectFromPath.
                            var rows = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, object>>>>(json);
                            Dictionary<string, Dictionary<string, object>> columns;
                            if (rows.TryGetValue(Utilities.MATRIX_NAME, out columns))
                            {
                                foreach (var row in mappingInfo.Rows)
                                {
                                    Dictionary<string, object> questions;
                                    if (columns.TryGetValue(row.ToString(), out questions))
                                    {
                                        INorvedexObject rowObject = root.GetObjectFromId(row.ToString());
                                        if (rowObject.Exists())
                                        {
                                            serializer.Deserialize(questions, ss, rowObject, true, content);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        { 
                            Dictionary<string, object> questions = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                            serializer.Deserialize(questions, ss, mappingInfo.Node, false, content);
                        }

                        // This runs inside the undo, and only while IsOK is true, so a failed
                        // deserialization is not overwritten.
                        if (content.IsOK == true)
                        {
                            UpdateNodeStatus(mappingInfo, questionnaireInfo, ref content);
                        }
                        }
                        catch
                        {
                            // Cancel undo operation
                            mgitUndo.InvokeMethod("Abort");
                            // Rethrowing after Abort skips the Stop/Abort check below; the outer
                            // finally still leaves the privilege.
                            throw;
                        }

                        // IsOK here reflects the deserializer, since UpdateNodeStatus only ran if
                        // IsOK was already true.
                        if (content.IsOK == true)
                        {
                            // Close undo collection
                            mgitUndo.InvokeMethod("Stop");
                        }
                        else
                        {
                            // Cancel undo operation
                            mgitUndo.InvokeMethod("Abort");
                        }
                    }
                }
                else
                {
                    // Here UpdateNodeStatus is the only write; without a node, content.IsOK keeps
                    // its value.
                    UpdateNodeStatus(mappingInfo, questionnaireInfo, ref content);
                }
                }
                finally
                {
                    root.CallFunction("LeavePrivilege");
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
                // A null or false IsValid gives "I". Only true gives "C", which BuildNodesJson
                // then hides from the node list.
                string nodeProgression = (questionnaireInfo.IsValid == true) ? "C" : "I";
                mappingInfo.Node.SetPropertyValue(Utilities.MA_Node_Progresssion, nodeProgression);
                // When there is a node, IsOK is forced to true.
                content.IsOK = true;
            }
        }
    }
}
