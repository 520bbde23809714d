/*
 * Shared helpers for mapping questionnaire objects of a Norvedex repository to and from a JSON
 * question model. Identifier strings for classes, attributes, links and queries are held as static
 * fields and passed to Norvedex collection, property and id-comparison calls.
 * GetQuestionnaireRelatedObjects fills a MappingInfo from whatever object the caller starts from,
 * and IsReadOnly, GetValueByFormat and GetTranslation then read state and values from those
 * objects. The Replace methods rewrite condition and trigger expressions in a question's extra
 * JSON data: they swap question names for IdAbs values in one direction, and turn them back (or
 * into matrix row paths) in the other. FormatResult turns a JSON web service result into a
 * JalririoResponse.
 */
using Jalririo.ApplicationServer.WebServices;
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Stateless apart from mappingProperties. Every member is static, so all callers in the
    /// process share the identifier fields and the mapping dictionary.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Class identifiers. MC_NODE, MC_SESSION and MC_QUESTIONNAIRE are compared against a
        /// source object's class id in GetQuestionnaireRelatedObjects. The fields are public and
        /// not readonly, so any reassignment changes every lookup that reads them afterwards.
        /// </summary>
        public static string MC_QUESTION_GROUP = "~OZigAbxNErLM[Question Group]";
        public static string MC_UNIQUE_VALUE = "~vcb3wscFF5KN[Unique Value]";
        public static string MC_Multiple_VALUE = "~Ub8xiP)BFThK[Multiple Value]";
        public static string MC_Business_Document = "~UkPT)TNyFDK5[Bus_Doc]";
        public static string MC_QUESTION = "~aWigJbxNE1QM[Question]";
        public static string MC_QUESTIONNAIRE_TEMPLATE = "~AYig)axNEfHM[e Template]";
        public static string MC_POSSIBLE_VALUE = "~AYig)axNEfHM[e Template]";
        public static string MC_QUESTIONNAIRE = "~Aihp0mTPETxE[Questionnnaire]";
        public static string MC_NODE = "~)0Gb81(DEL3o[X]";
        public static string MC_SESSION = "~Ncwh0HnhDnwG[X]";

        /// <summary>
        /// Attribute identifiers passed to GetPropertyValue. Four of them also form the keys or
        /// values of mappingProperties.
        /// </summary>
        public static string MA_ShortName = "~Z20000000D60[ShortName]";
        public static string MA_Comment = "~f10000000b20[Comment]";
        public static string MA_Internal_Value = "~L20000000L50[Internal Value]";
        public static string MA_Order = "~410000000H00[Order]";
        public static string MA_IdAbs = "~310000000D00[_idAbs]";
        public static string MA_Default_Value = "~o20000000970[Default Internal Value]";
        public static string MA_SurveyJSProperties = "~8b0D5J37Un3N[SurveyJSProperties]";
        public static string MA_DelegationAllowed = "~aYig84yNEjLO[X]";
        public static string MA_TitleText = "~qXigM6yNEnfO[X]";
        public static string MA_QuestionType = "~wJq5gP2PHP45[X]";
        public static string MA_ValueDataType = "~8YigLCyNEjYP[X]";
        public static string MA_MandatoryElement = "~wprdW0g5GjgB[X]";
        public static string MA_ReadOnly = "~5PGzAV)9ULyF[X]";
        public static string MA_VisibleIf = "~AQGzPV)9Uj)F[X]";
        public static string MA_EnableIf = "~GRGzhV)9Uv2G[X]";
        public static string MA_RequiredIf = "~EU5w5a(IUPf8[X]";
        public static string MA_PlaceHolder = "~gOGzHW)9U56G[X]";
        public static string MA_IsStartWithNewLine = "~zPGznW)9UH9G[X]";
        public static string MA_OptionCaptions = "~IRGzJX)9UTCG[X]";
        public static string MA_RowCount = "~bOGzpX)9UfFG[X]";
        public static string MA_ColCount = "~mQGzkY)9UbKG[X]";
        public static string MA_Required_Error_Text = "~Y(kI4sKAUXSI";
        public static string MA_Title_Location = "~s)kIbsKAUjVI";
        public static string MA_Description_Location = "~1y9)iv)GUD1I";
        public static string MA_Width = "~c(9)6z)GUrDI";
        public static string MA_Indent = "~y)9)bz)GUDHI";
        public static string MA_Questionnaire_Snapshot = "~6ocMjv5IXb)K";
        public static string MA_QuestionnaireStatus = "~FSf5nS5HIH1C[Questionnaire Status]";
        public static string MA_Is_Specific = "~1Sgy4hoHHDtR[Specific]";
        public static string MA_Creation_Mode = "~rxS)zvFGPHjG[Mode Questionnaires Creation]";
        public static string MA_Trigger_Transition_At_Close = "~zmRdXeAiHTTG[Trigger Transition at Close]";
        public static string MA_Node_Progresssion = "~J1x(Ld4eUfbC[Node Validation]";
        public static string MA_Answer_Value = "~yMpRI77SE5jH[Answer Value]";
        public static string MA_Assessment_Session_Status = "~rlhJ(GrnFfXA[Assessment Session Status]";
        public static string MA_Question_Type = "~wJq5gP2PHP45";
        public static string MA_MetaAttribute_Type = "~Q10000000f10";
        public static string MA_MetaAttribute_Format = "~S10000000n10[MetaAttribute Format]";

        /// <summary>
        /// Link and query identifiers, passed to GetCollection to walk from one repository object
        /// to related ones.
        /// </summary>
        public static string MAE_Answer = "~SWigfdxNE1mM[Question.Answer]";
        public static string MAE_QuestionnaireElement = "~r)JjTOh1FzcQ[Questionnaire Element]";
        public static string MAE_Question = "~OYigscxNE1hM[Question Group.Question]";
        public static string MAE_PossibleAnswerValue = "~4ordulg5G5rB[Unique Value.Possible Answer Value]";
        public static string MAE_Property_Literal_Value = "~LOTx87GkEjmT[Property Literal Value]";
        public static string MAE_Presentation = "~y9Ez)qFuEDJ2[Questionnaire Template Presentation]";
        public static string MAE_QuestionGroup_From_Object = "~AgfAORZbMvdJ[Question Group]";
        public static string MAE_QuestionGroup_MetaClass = "~VRrF7N9UEvjI[MetaClass]";
        public static string MAE_System_Questionning_Motive = "~3OrFAG8UE9DI[System Questionning Motive]";
        public static string MAE_Assessed_Object = "~(GsYd9vKEziv[Assessed Object]";
        public static string MAE_Contexts = "~tJsYk5vKE9ev[Assessment Context]";
        public static string MAE_QuestionnaireGroupElement = "~o7igCVFOUTuV[Questionnaire Group Element]";
        public static string MAE_QuestionnaireGroup_From_AssessedObjet = "~x6igaPFOUfhV[Questionnaire Group]";
        public static string Query_GetNodes_From_Questionnaire = "~486GLK99TDFH[Get Nodes from Questionnaire]";
        public static string Query_GetQuestionnaire_From_Node = "~YVIZiEvIUf27[Get Questionnaire From Node]";
        public static string Query_GetQuestionnaireTemplate_From_Node = "~wm(ondTZUjw8[Get Questionnaire Template From Node]";
        public static string MAE_Collection_Type = "~KOTxwFGkELDU[Collection Type]";
        public static string MAE_Referenced_MetaClass = "~aKGNgvbpELRA[Referenced MetaClass]";
        public static string MAE_Collecting_Query = "~LhfAbqYbMPOJ[Question Collecting Query]";
        public static string MAE_Exclude_Condition = "~(nuypHsWUHyW[Exclude Condition]";
        public static string MAE_Pre_MandatoryCondition = "~GmuyLHsWUHtW[Pre Mandatory Condition]";
        public static string MAE_Session = "~BYdAa83EEfse[Assessment Session]";
        public static string MAE_Session_Nodes = "~CYdAa83EEjse[Session Nodes]";
        public static string MAE_Used_Questionnaire_Template = "~6qv1Zl0JIzrT[Used Questionnaire Template]";
        public static string MAE_Session_Template = "~EawhJUnhDnCH[Session Template]";
        public static string MAE_Template_Quest_Template = "~xZHPmeNdE9wH[e Template]";
        public static string MAE_Candidate_Collection = "~Gf5G96KbWrhE[Candidate Collection]";

        public static string Query_Get_Questionnaire_From_Questionnaire_Template = "~N(jg6lwGUjV0[Get Questionnaire Template From Questionnaire]";

        public static string MATRIX_NAME = "matrix";
        
        /// <summary>
        /// Stays null until InitializeMappingProperties runs. Each call replaces it with a whole
        /// new dictionary, so its direction is the one chosen by the most recent call from any
        /// caller.
        /// </summary>
        public static IDictionary<string, string> mappingProperties;

        /// <summary>
        /// Pairs four attribute ids with four model property names by array index. When
        /// isSerializing is true, the attribute id is the key, for example MA_Comment maps to
        /// "Description". Otherwise the model name is the key, so "Description" maps to MA_Comment.
        /// </summary>
        public static void InitializeMappingProperties(bool isSerializing)
        {
            string[] jalririoNames = { MA_Comment, MA_MandatoryElement, MA_SurveyJSProperties, MA_DelegationAllowed };
            // Must keep the same length and order as jalririoNames. A shorter array makes
            // suffix[i] throw IndexOutOfRangeException, and a repeated entry makes Add throw
            // ArgumentException.
            string[] ssNames = { "Description", "JalririoIsRequired", "ExtendedProperties", "JalririoAllowDelegation" };
            string[] prefix, suffix;
            if (isSerializing)
            {
                prefix = jalririoNames;
                suffix = ssNames;
            }
            else
            {
                prefix = ssNames;
                suffix = jalririoNames;
            }
            // Built in a local and assigned only at the end, so readers of mappingProperties see
            // the previous dictionary or the complete new one.
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            for (int i = 0; i < prefix.Length; i++)
            {
                keyValuePairs.Add(prefix[i], suffix[i]);
            }
            mappingProperties = keyValuePairs;
        }

        /// <summary>
        /// Fills mappingInfo according to the class of mgobjSource. A node yields itself, its first
        /// questionnaire from a query and its first session. A session yields only itself. A
        /// questionnaire yields itself, its first node and that node's session. Any other class is
        /// taken as the assessed object. Because mappingInfo is passed by ref, fields that no
        /// branch sets keep whatever values the caller already put there.
        /// </summary>
        public static void GetQuestionnaireRelatedObjects(INorvedexObject mgobjSource, ref MappingInfo mappingInfo, string idQuestionnaireTemplate)
        {
            // IsSameId is used for the comparison rather than string equality, so the toolkit
            // decides when two id strings denote the same class.
            INorvedexToolkit norvedexToolkit = mgobjSource.Root.CurrentEnvironment.Toolkit;
            if (norvedexToolkit.IsSameId(mgobjSource.ClassObject().NorvedexUnnammedField(), MC_NODE))
            {
                mappingInfo.Node = mgobjSource;
                mappingInfo.Questionnaire = mgobjSource.GetCollection(Query_GetQuestionnaire_From_Node).Item(1);
                mappingInfo.Session = mappingInfo.Node.GetCollection(MAE_Session).Item(1);
            }
            else if (norvedexToolkit.IsSameId(mgobjSource.ClassObject().NorvedexUnnammedField(), MC_SESSION))
            {
                mappingInfo.Session = mgobjSource;
            }
            else if (norvedexToolkit.IsSameId(mgobjSource.ClassObject().NorvedexUnnammedField(), MC_QUESTIONNAIRE))
            {
                mappingInfo.Questionnaire = mgobjSource;
                mappingInfo.Node = mgobjSource.GetCollection(Query_GetNodes_From_Questionnaire).Item(1);
                mappingInfo.Session = mappingInfo.Node.GetCollection(MAE_Session).Item(1);
            }
            else
            {
                mappingInfo.AssessedObject = mgobjSource;
            }

            // Set before the node-based lookup below, so an explicit template id takes precedence
            // over the one found from the node.
            if (!string.IsNullOrEmpty(idQuestionnaireTemplate))
            {
                mappingInfo.QuestionnaireTemplate = mgobjSource.Root.GetObjectFromId(idQuestionnaireTemplate);
            }

            // Whenever a node is known, AssessedObject is recomputed from it. This overwrites the
            // value set in the final else branch, and it becomes null if the node has no assessed
            // object linked.
            if (mappingInfo.Node != null)
            {
                if (mappingInfo.QuestionnaireTemplate == null)
                {
                    mappingInfo.QuestionnaireTemplate = mappingInfo.Node.GetCollection(Query_GetQuestionnaireTemplate_From_Node).Item(1);
                }

                mappingInfo.AssessedObject = GetAssessedObject(mappingInfo.Node);
            }
            else if (mappingInfo.QuestionnaireTemplate == null && mappingInfo.Session != null)
            {
                // Reached only without a node and without a template, which in practice means a
                // session source or a caller-supplied Session. The template linked as used by the
                // session is tried first.
                mappingInfo.QuestionnaireTemplate = mappingInfo.Session.GetCollection(MAE_Used_Questionnaire_Template).Item(1);
                // If the first item does not exist, meaning the session has no used template
                // linked, the template is taken through the session's session template instead.
                if (!mappingInfo.QuestionnaireTemplate.Exists())
                {
                    INorvedexObject sessionTemplate = mappingInfo.Session.GetCollection(MAE_Session_Template).Item(1);
                    mappingInfo.QuestionnaireTemplate = sessionTemplate.GetCollection(MAE_Template_Quest_Template).Item(1);
                }
            }
        }
        /// <summary>
        /// Follows the assessed-object link from a node and takes its first item. It returns that
        /// item's physical type, or null when the link is empty, so callers must handle null.
        /// </summary>
        public static INorvedexObject GetAssessedObject(INorvedexObject mgobjNode)
        {
            INorvedexObject mgobjAssessedObject = mgobjNode.GetCollection(MAE_Assessed_Object).Item(1);
            return mgobjAssessedObject.Exists() ? mgobjAssessedObject.GetPhysicalType() : null;
        }
        /// <summary>
        /// Read-only when the session exists with status "CL". Otherwise it is read-only when the
        /// questionnaire exists and either its workflow CRUD string is exactly "R" or its status is
        /// "C", "CL" or "AC". Null or non-existing arguments are skipped, so two nulls give false.
        /// </summary>
        public static bool IsReadOnly(INorvedexObject mgobjQuestionnaire, INorvedexObject mgobjSession)
        {
            if (mgobjSession != null && mgobjSession.Exists() && mgobjSession.GetPropertyValue(MA_Assessment_Session_Status) == "CL")
            {
                return true;
            }
            if (mgobjQuestionnaire != null && mgobjQuestionnaire.Exists())
            {
                // Asks the questionnaire for its CRUD string through a macro function call. Only
                // the exact value "R" counts as read-only here, and any other string falls through
                // to the status test.
                string crud = ((INorvedexItem)mgobjQuestionnaire).CallFunctionString("~R2mHVReGFP46[WFQuery]", "CRUD");
                string statut = mgobjQuestionnaire.GetPropertyValue(MA_QuestionnaireStatus);

                if (crud == "R" || statut == "C" || statut == "CL" || statut == "AC")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Templates reach their questions through a different link than questionnaires do, so
        /// callers pick the link with this flag.
        /// </summary>
        public static string GetQuestionsLink(bool isTemplate)
        {
            return (isTemplate) ? MAE_QuestionnaireElement : MAE_Question;
        }
        /// <summary>
        /// Builds a new dictionary on each call, so callers may change the result freely. The keys
        /// are two-letter language codes used as JSON keys in GetTranslation, and the values are
        /// the language ids passed to Translate.
        /// </summary>
        public static Dictionary<string, string> GetLanguages()
        {
            Dictionary<string, string> languagesKeys = new Dictionary<string, string> {
                { "en", "~00(6wlHmk400[X]" },
                { "fr", "~B0SNPuLckCQ3{X]" },
                { "de", "~nvMIpl4Bz4X0[Deutsch]" },
                { "ja", "~9wMI)l4BzqX0[Japanese]" },
                { "es", "~n97OO26RrO00[Español]" },
                { "nl", "~(wPW2H8Fy460[Dutch]" },
                { "it", "~LXkm2GSbou10[Italiano]" }
            };
            return languagesKeys;
        }

        /// <summary>
        /// Convenience wrapper for callers that hold only a root object and no toolkit.
        /// </summary>
        public static bool IsSameId(INorvedexRoot root, string id1, string id2)
        {
            return root.CurrentEnvironment.Toolkit.IsSameId(id1, id2);
        }
        /// <summary>
        /// True when the object's class id matches idMc according to the toolkit's id comparison.
        /// </summary>
        public static bool IsTypeOf(INorvedexObject megaoject, string idMc)
        {
            INorvedexToolkit norvedexToolkit = megaoject.Root.CurrentEnvironment.Toolkit;
            string className = megaoject.ClassObject().NorvedexUnnammedField();
            return norvedexToolkit.IsSameId(className, idMc);
        }
        /// <summary>
        /// First reads the property in its default form, then lets the CLR type of propertyInfo
        /// choose a more specific read. For bool and int, the "internal" form is parsed, and a
        /// failed parse keeps the default-form value. For example, an internal "1" for a bool?
        /// property fails bool.TryParse, so the default read is returned unchanged. The "string"
        /// format matches no case and also keeps the default read.
        /// </summary>
        public static object GetValueByFormat(INorvedexObject mgobjQuestion, string propertyId, PropertyInfo propertyInfo)
        {
            object value = mgobjQuestion.GetPropertyValue(propertyId);
            switch (GetPropertyFormat(propertyInfo))
            {
                case "varchar":
                    value = mgobjQuestion.GetPropertyValue(propertyId, "display");
                    break;
                case "bool":
                    if (bool.TryParse(mgobjQuestion.GetPropertyValue(propertyId, "internal"), out bool boolValue)) value = boolValue;
                    break;
                case "int":
                    if (int.TryParse(mgobjQuestion.GetPropertyValue(propertyId, "internal"), out int intValue)) value = intValue;
                    break;
                case "jtoken":
                    value = GetPropertyValue(mgobjQuestion, propertyId);
                    break;
            }
            return value;
        }
        /// <summary>
        /// Chosen by CLR type names. A string with VarCharAttribute gives "varchar", JToken gives
        /// "jtoken", and Nullable&lt;bool&gt; and Nullable&lt;int&gt; give "bool" and "int".
        /// Everything else gives "string", including plain bool, plain int and strings without the
        /// attribute.
        /// </summary>
        public static string GetPropertyFormat(PropertyInfo propertyInfo)
        {
            if (propertyInfo.PropertyType.Name == "String" && Attribute.GetCustomAttribute(propertyInfo, typeof(VarCharAttribute)) != null) return "varchar";
            if (propertyInfo.PropertyType.Name == "JToken") return "jtoken";
            if (propertyInfo.PropertyType.Name == "Nullable`1")
            {
                if (Nullable.GetUnderlyingType(propertyInfo.PropertyType).Name == "Boolean") return "bool";
                if (Nullable.GetUnderlyingType(propertyInfo.PropertyType).Name == "Int32") return "int";
            }
            return "string";
        }
        /// <summary>
        /// Returns the display form of the property. The string result is converted implicitly to a
        /// JToken value.
        /// </summary>
        public static JToken GetPropertyValue(INorvedexObject megaobject, string propertyId)
        {
            return megaobject.GetPropertyValue(propertyId, "display");
        }
        /// <summary>
        /// Produces a JSON object with a "default" entry holding the display value, plus one entry
        /// for each language whose translation is not the empty string. For example, with only a
        /// French translation, the result is {"default":"Title","fr":"Titre"}. Languages are added
        /// in the order GetLanguages yields them.
        /// </summary>
        public static JToken GetTranslation(INorvedexObject megaobject, string propertyId)
        {
            string defaultValue = megaobject.GetPropertyValue(propertyId, "display");
            IDictionary<string, string> t = new Dictionary<string, string> { { "default", defaultValue } };
            foreach (KeyValuePair<string, string> language in GetLanguages())
            {
                string translate = (string)megaobject.GetAttribute(propertyId).Translate(language.Value).GetValue();
                if (translate != "") t.Add(language.Key, translate);
            }
            return JToken.FromObject(t);
        }
        /// <summary>
        /// Returns the first group linked to the assessed object that passes both filters below, or
        /// null if none does.
        /// </summary>
        public static INorvedexObject GetSpecificGroup(INorvedexObject mgobjSpecificGroup, INorvedexObject mgobjAssessedObject)
        {
            string className = mgobjAssessedObject.ClassObject().NorvedexUnnammedField();
            INorvedexCollection assessedObjecProgrammingMotiveCol = mgobjSpecificGroup.GetCollection(MAE_QuestionGroup_MetaClass);
            INorvedexCollection programmingMotiveCol = mgobjSpecificGroup.GetCollection(MAE_System_Questionning_Motive);
            INorvedexCollection assessedObjectCol = mgobjAssessedObject.GetCollection(MAE_QuestionGroup_From_Object);
            foreach (INorvedexObject groupObj in assessedObjectCol)
            {
                bool isProgObj = false;
                bool isAssObj = false;
                // Motive filter. It matches when neither the specific group nor the candidate has
                // motives. Otherwise one of the candidate's motives must be present in the
                // specific group's motives, or the specific group must have none. A candidate with
                // no motives fails whenever the specific group has some.
                INorvedexCollection prCol = groupObj.GetCollection(MAE_System_Questionning_Motive);
                if (programmingMotiveCol.Count == 0 && prCol.Count == 0) isProgObj = true;
                else
                {
                    foreach (INorvedexObject item in prCol)
                    {
                        // Item is looked up by the motive's id, and Exists tells whether the
                        // specific group holds that motive.
                        if (programmingMotiveCol.Count == 0 || programmingMotiveCol.Item(item.NorvedexUnnammedField()).Exists())
                        {
                            isProgObj = true;
                            break;
                        }
                    }
                }
                // Metaclass filter. An empty metaclass collection accepts any assessed object.
                // Otherwise the assessed object's class id must be found in it.
                if (assessedObjecProgrammingMotiveCol.Count == 0) isAssObj = true;
                else if (assessedObjecProgrammingMotiveCol.Item(className).Exists()) isAssObj = true;
                if (isProgObj && isAssObj) return groupObj;
            }
            return null;
        }
        /// <summary>
        /// Changes token[key] only when the key is present and holds a scalar JValue, so objects,
        /// arrays and missing keys are left alone. Every occurrence is replaced with a
        /// case-sensitive substring replace, and the result is stored back as a string. For
        /// example, "{q1} = 2" with "{q1}" becomes "{ABC} = 2" when the replacing value is "{ABC}".
        /// </summary>
        public static void ReplaceExpression(IDictionary<string, JToken> token, string key, string replacedValue, string replacingValue)
        {
            if (token.TryGetValue(key, out JToken expression) && expression is JValue)
            {
                string e = expression.ToString().Replace(replacedValue, replacingValue);
                token[key] = e;
            }
        }
        /// <summary>
        /// Deserializing direction. For every question, each "{Name}" in the five expression keys
        /// becomes "{IdAbs}". A null additionalData is ignored.
        /// </summary>
        public static void ReplaceJsonObjectExpression(IDictionary<string, JToken> additionalData, List<Question> questions)
        {
            if (additionalData != null)
            {
                foreach (Question q in questions)
                {
                    string replaceAbsName = "{" + q.Name + "}";
                    string replaceNorvedexName = "{" + q.IdAbs + "}";
                    ReplaceExpression(additionalData, "visibleIf", replaceAbsName, replaceNorvedexName);
                    ReplaceExpression(additionalData, "enableIf", replaceAbsName, replaceNorvedexName);
                    ReplaceExpression(additionalData, "requiredIf", replaceAbsName, replaceNorvedexName);
                    ReplaceExpression(additionalData, "expression", replaceAbsName, replaceNorvedexName);
                    ReplaceExpression(additionalData, "defaultValueExpression", replaceAbsName, replaceNorvedexName);
                }
            }
        }
        /// <summary>
        /// Deserializing direction for an array of logic items under key. Each element must be a
        /// JSON object, because it is cast to IDictionary and a non-object element throws
        /// InvalidCastException. Target fields such as setToName hold bare names, while expressions
        /// hold names in braces. The rewritten items are collected into a new array that replaces
        /// the value under key.
        /// </summary>
        public static void ReplaceJsonArrayExpression(IDictionary<string, JToken> additionalData, List<Question> questions, string key)
        {
            if (additionalData != null && additionalData.TryGetValue(key, out JToken results) && results is JArray)
            {
                JArray updatedLogicExpressions = new JArray();
                JArray logicExpressions = (JArray)results;
                foreach (IDictionary<string, JToken> logicExpression in logicExpressions)
                {
                    foreach (Question q in questions)
                    {
                        string replaceNorvedexName = q.IdAbs;
                        ReplaceExpression(logicExpression, "setToName", q.Name, replaceNorvedexName);
                        ReplaceExpression(logicExpression, "gotoName", q.Name, replaceNorvedexName);
                        ReplaceExpression(logicExpression, "fromName", q.Name, replaceNorvedexName);
                        ReplaceExpression(logicExpression, "expression", "{" + q.Name + "}", "{" + replaceNorvedexName + "}");
                        ReplaceExpression(logicExpression, "runExpression", "{" + q.Name + "}", "{" + replaceNorvedexName + "}");
                        ReplaceExpression(additionalData, "defaultValueExpression", "{" + q.Name + "}", "{" + replaceNorvedexName + "}");
                    }
                    updatedLogicExpressions.Add(logicExpression);
                }
                additionalData[key] = updatedLogicExpressions;
            }
        }
        /// <summary>
        /// Serializing direction, the reverse of ReplaceJsonObjectExpression. Without a matrix,
        /// "{IdAbs}" becomes "{Name}". Inside a matrix, "{Name}" becomes "{row.Name}"; for example,
        /// with a column named price, "{price} &gt; 0" becomes "{row.price} &gt; 0".
        /// </summary>
        public static void ReplaceJsonObjectExpressionForSerialize(IDictionary<string, JToken> additionalData, HashSet<Question> listQuestions, Question matrix)
        {
            if (additionalData != null)
            {
                foreach (Question q in listQuestions)
                {
                    string replaceAbsName, replaceNorvedexName;
                    if (matrix != null)
                    {
                        replaceNorvedexName = "{" + q.Name + "}";
                        replaceAbsName = "{row." + q.Name + "}";
                    }
                    else
                    {
                        replaceNorvedexName = "{" + q.IdAbs + "}";
                        replaceAbsName = "{" + q.Name + "}";
                    }

                    ReplaceExpression(additionalData, "visibleIf", replaceNorvedexName, replaceAbsName);
                    ReplaceExpression(additionalData, "enableIf", replaceNorvedexName, replaceAbsName);
                    ReplaceExpression(additionalData, "requiredIf", replaceNorvedexName, replaceAbsName);
                    ReplaceExpression(additionalData, "expression", replaceNorvedexName, replaceAbsName);
                    ReplaceExpression(additionalData, "defaultValueExpression", replaceNorvedexName, replaceAbsName);
                }
            }
        }

        /// <summary>
        /// Serializing direction for a logic array under key. Without a matrix, each item is
        /// rewritten in place from IdAbs to Name, giving one item per input item. With a matrix,
        /// each item is copied once per matrix row, so n items and r rows give n times r items.
        /// </summary>
        public static void ReplaceJsonArrayExpressionForSerialize(IDictionary<string, JToken> additionalData, HashSet<Question> listQuestions, Question matrix, string key)
        {

            if (additionalData != null && additionalData.TryGetValue(key, out JToken results) && results is JArray)
            {
                JArray updatedLogicExpressions = new JArray();
                JArray logicExpressions = (JArray)results;
                foreach (JToken le in logicExpressions)
                {
                    if (matrix != null)
                    {
                        foreach (ItemValue value in matrix.Rows)
                        {
                            // Deep clone so every row gets its own copy. Rewriting the shared item
                            // would leave all rows pointing at the first row's names.
                            IDictionary<string, JToken> logicExpression = (IDictionary<string, JToken>)le.DeepClone();
                            foreach (Question q in listQuestions)
                            {
                                // The path is matrix name, row value and question name joined by
                                // dots. For example, matrix "m", row "r1" and question "q" give
                                // "m.r1.q", and the expression "{q}" becomes "{m.r1.q}".
                                string replaceAbsName = matrix.Name + "." + value.Value + "." + q.Name;
                                ReplaceExpression(logicExpression, "setToName", q.Name, replaceAbsName);
                                ReplaceExpression(logicExpression, "gotoName", q.Name, replaceAbsName);
                                ReplaceExpression(logicExpression, "fromName", q.Name, replaceAbsName);
                                ReplaceExpression(logicExpression, "expression", "{" + q.Name + "}", "{" + replaceAbsName + "}");
                                ReplaceExpression(logicExpression, "runExpression", "{" + q.Name + "}", "{" + replaceAbsName + "}");
                                ReplaceExpression(logicExpression, "defaultValueExpression", "{" + q.Name + "}", "{" + replaceAbsName + "}");
                            }
                            updatedLogicExpressions.Add(logicExpression);
                        }
                    }
                    else
                    {
                        IDictionary<string, JToken> logicExpression = (IDictionary<string, JToken>)le;
                        foreach (Question q in listQuestions)
                        {
                            string replaceNorvedexName = q.Name;
                            ReplaceExpression(logicExpression, "setToName", q.IdAbs, replaceNorvedexName);
                            ReplaceExpression(logicExpression, "gotoName", q.IdAbs, replaceNorvedexName);
                            ReplaceExpression(logicExpression, "fromName", q.IdAbs, replaceNorvedexName);
                            ReplaceExpression(logicExpression, "expression", "{" + q.IdAbs + "}", "{" + replaceNorvedexName + "}");
                            ReplaceExpression(logicExpression, "runExpression", "{" + q.IdAbs + "}", "{" + replaceNorvedexName + "}");
                            ReplaceExpression(additionalData, "defaultValueExpression", "{" + q.Name + "}", "{" + replaceNorvedexName + "}");
                        }
                        updatedLogicExpressions.Add(logicExpression);
                    }
                }

                // Replaces the original array under key even when it was empty, in which case the
                // new array is also empty.
                additionalData[key] = updatedLogicExpressions;
            }
        }
        /// <summary>
        /// Deserializes strOut as a WebServiceResult and switches on ErrorType. "None" returns
        /// Content as an application/json response. An exception while building that response
        /// becomes a 400. "BadRequest" also gives a 400 with the same message. Any other ErrorType
        /// gives a 500 carrying Content as the message.
        /// </summary>
        public static JalririoResponse FormatResult(string strOut)
        {
            WebServiceResult result = JsonConvert.DeserializeObject<WebServiceResult>(strOut);
            switch (result.ErrorType)
            {
                case "None":
                    try
                    {
                        return JalririoResponse.Json(result.Content, "application/json");
                    }
                    catch
                    {
                        return JalririoResponse.Error(400, "Unrecognized Service Response Format");
                    }
                case "BadRequest":
                    return JalririoResponse.Error(400, "Unrecognized Service Response Format");
                default:
                    return JalririoResponse.Error(500, result.Content);
            }
        }
    }
}
