/*
 * Builds a SurveyJs Survey from a Norvedex questionnaire template and stores the resulting JSON in
 * a ResponseContent. Serialize is the single entry point: it resets the shared fields, fills
 * survey-level properties, then walks the template's elements, sending questions and question
 * groups down separate paths that build Question objects. Once all elements are built, it rewrites
 * the expressions in triggers and validators against the collected questions before calling
 * JsonConvert. MappingInfo flags steer each step: IsMatrix turns every question into a column of
 * one matrixdropdown question typed through CellType, and IsInstance with a Node enables exclusion
 * and mandatory conditions evaluated on that node. Any exception is caught, and only its message
 * is returned in Content.
 */
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Holds the state of one serialization run: the public fields are shared by all private
    /// methods and are reassigned at the start of each Serialize call.
    /// </summary>
    public class SerializeSurvey
    {
        /// <summary>
		/// The root wrapper onject.
		/// </summary>
		public INorvedexRoot MgobjRoot;

        /// <summary>
        /// The content of the HTTP response.
        /// </summary>
        public ResponseContent Content;

        /// <summary>
        /// All the questions in the questionnaire.
        /// </summary>
        public HashSet<Question> ListQuestions;

        /// <summary>
        /// Object used to hold specific mapping information.
        /// </summary>
        public MappingInfo MappingInfo;

        /// <summary>
        /// SurveyJs class Page.
        /// </summary>
        public Page Page;

        /// <summary>
        /// SurveyJs class Survey.
        /// </summary>
        public Survey Survey;


        /// <summary>
        /// The matrixdropdown question created by CreateMatrix in matrix mode; FormatExpressions
        /// passes it to the expression helpers together with ListQuestions.
        /// </summary>
        public Question Matrix;

        #region Serialize Questionnaire to SurveyJs class
        public void Serialize(INorvedexObject mgobjQuestionnaireTemplate, MappingInfo _mappingInfo, ResponseContent responseContent)
        {
            // Assigned before the try block so the catch block can write the error message into
            // it.
            Content = responseContent;
            try
            {

                // Kept so later steps can resolve object ids (matrix rows) and print parse errors
                // through the root.
                MgobjRoot = mgobjQuestionnaireTemplate.Root;

                MappingInfo = _mappingInfo;

                // A fresh set for each run; every question and panel created later is added here,
                // and FormatExpressions walks this set afterwards.
                ListQuestions = new HashSet<Question>();

                Survey = new Survey();

                // The only page of the survey; top-level questions, panels and the matrix are all
                // added to it.
                Page = Survey.CreatePage();

                // Must run after MappingInfo and Survey are set, because it reads the mapping
                // flags and writes into Survey and, through SetHeader, into Content.
                UpdateSurveyProperties(mgobjQuestionnaireTemplate);

                // Runs before SerializeElements, which reads Utilities.mappingProperties for each
                // question it builds.
                Utilities.InitializeMappingProperties(true);

                // Serialize elements
                SerializeElements(mgobjQuestionnaireTemplate);

                // Replace item's value with the ID if it's a question ID into the extended properties array or object.
                FormatExpressions();

                // Convert Survey to JSON format.
                string sSurveyJSON = JsonConvert.SerializeObject(Survey, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                // If everything was successful, store information into response Content.

                Content.BuilderData = sSurveyJSON;
                // Set only after the JSON has been produced and stored, so any exception thrown
                // earlier leaves this assignment unreached.
                Content.IsOK = true;
            }
            catch (Exception ex)
            {
                // Only the message is reported; the partly built Survey is not returned.
                Content.Message = ex.Message;
            }
        }

        private void FormatExpressions()
        {
            // Runs for templates and for matrix mappings; non-matrix instances skip the expression
            // rewrite entirely.
            if (MappingInfo.IsMatrix || !MappingInfo.IsInstance)
            {
                // Handles the survey-level "triggers" array held in the survey's additional data.
                Utilities.ReplaceJsonArrayExpressionForSerialize(Survey.AdditionalData, ListQuestions, Matrix, "triggers");

                foreach (Question question in ListQuestions)
                {
                    // For questions this is never null, because UpdateQuestionProperties always
                    // assigns either the parsed properties or an empty dictionary.
                    IDictionary<string, JToken> extendedProperties = question.AdditionalData;

                    Utilities.ReplaceJsonObjectExpressionForSerialize(extendedProperties, ListQuestions, Matrix);

                    // Each question's own "validators" array is rewritten in the same way as the
                    // survey triggers.
                    Utilities.ReplaceJsonArrayExpressionForSerialize(extendedProperties, ListQuestions, Matrix, "validators");
                }
            }
        }

        private void UpdateSurveyProperties(INorvedexObject mgobjQuestionnaireTemplate)
        {
            // The survey keeps the template's absolute id, read in ASCII format.
            Survey.IdAbs = mgobjQuestionnaireTemplate.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");
            // No survey title is set in matrix mode; the matrix question also hides its own title
            // through titleLocation.
            if (!MappingInfo.IsMatrix)
            {
                Survey.Title = Utilities.GetPropertyValue(mgobjQuestionnaireTemplate, Utilities.MA_ShortName);
            }
            // SetHeader writes into Content rather than into Survey, and returns early unless an
            // instance with an assessed object is being mapped.
            SetHeader();
            Survey.Description = Utilities.GetPropertyValue(mgobjQuestionnaireTemplate, Utilities.MA_Comment);

            // Only the first Presentation item is read; both the collection and the item are
            // disposed at the end of the block.
            using (var colPresentationMode = mgobjQuestionnaireTemplate.GetCollection(Utilities.MAE_Presentation, 1, null, 1, null))
            using (var mgobjPresentation = colPresentationMode.Item(1))
            {
                if (mgobjPresentation.Exists())
                {
                    Survey.CreationMode = mgobjPresentation.GetPropertyValue(Utilities.MA_Creation_Mode, "ASCII");
                    // Only the exact value "Y" turns the flag on; any other value, including
                    // empty, gives false.
                    Survey.TriggerTransitionAtClose = mgobjPresentation.GetPropertyValue(Utilities.MA_Trigger_Transition_At_Close, "ASCII") == "Y";
                }
            }

            // Invalid or empty JSON yields null, so AdditionalData keeps its previous value
            // instead of being cleared.
            IDictionary<string, JToken> surveyJSProperties = GetExtendedProperties(mgobjQuestionnaireTemplate.GetPropertyValue(Utilities.MA_SurveyJSProperties, "display"));
            if (surveyJSProperties != null)
            {
                Survey.AdditionalData = surveyJSProperties;
            }
        }

        private void SetHeader()
        {
            // A header is built only for a non-matrix instance that has an assessed object.
            if (MappingInfo.IsInstance == false || MappingInfo.AssessedObject == null || MappingInfo.IsMatrix == true)
            {
                return;
            }
            string sContext = "";
            // Context names are read from MappingInfo.Node, sorted by "order".
            using (INorvedexCollection colContext = MappingInfo.Node.GetCollection(Utilities.MAE_Contexts, -1, "order", 1, null))
            {
                // The array is sized to the collection count and filled in order; for example,
                // contexts "Process" and "Step" become "Process > Step".
                string[] names = new string[colContext.Count];
                int i = 0;
                foreach (INorvedexObject ctx in colContext)
                {
                    names[i++] = ctx.GetPropertyValue(Utilities.MA_ShortName, "ASCII");
                }
                sContext = string.Join(" > ", names);
            }
            string sName = MappingInfo.AssessedObject.GetPropertyValue(Utilities.MA_ShortName, "ASCII");
            // JsonConvert.ToString quotes and escapes each value, so names that contain quotes or
            // backslashes still give valid JSON.
            Content.QuestionnaireHeader = "{ \"title\": { \"label\": \"Assessed object\", \"value\": " + JsonConvert.ToString(sName) + "}," +
                " \"context\": { \"label\": \"Context\", \"value\": " + JsonConvert.ToString(sContext) + "} }";
            
        }
        /// <summary>
        /// Without a query id, elements come from the group-element link sorted by MA_Order; with a
        /// query id, that query is used and elements are sorted by MA_ShortName.
        /// </summary>
        private void SerializeElements(INorvedexObject mgobjQuestionnaireTemplate, string sQueryId = null)
        {
            // Each call in matrix mode creates a new matrix and adds it to the page; recursive
            // calls from SerializeQuestionGroup also go through this step.
            object oParent = Page;
            if (MappingInfo.IsMatrix)
            {
                oParent = CreateMatrix();
            }
            using (INorvedexCollection colQuestionnaireTemplateElements =
                mgobjQuestionnaireTemplate.GetCollection(
                    sQueryId != null ? sQueryId : Utilities.MAE_QuestionnaireGroupElement, 1,
                    sQueryId != null ? Utilities.MA_ShortName : Utilities.MA_Order, 1, null))
            {
                foreach (var mgobjTemplateElement in colQuestionnaireTemplateElements)
                {
                    // The physical type is what gets tested below; both it and the template
                    // element are disposed once the element is handled.
                    INorvedexObject mgobjElement = mgobjTemplateElement.GetPhysicalType();
                    using (mgobjTemplateElement)
                    using (mgobjElement)
                    {
                        // Elements that are neither a question nor a question group are skipped.
                        if (Utilities.IsTypeOf(mgobjElement, Utilities.MC_QUESTION))
                        {
                            SerializeQuestion(mgobjElement, oParent);
                        }
                        else if (Utilities.IsTypeOf(mgobjElement, Utilities.MC_QUESTION_GROUP))
                        {
                            SerializeQuestionGroup(mgobjElement, oParent);
                        }
                    }
                }
            }
        }

        private object CreateMatrix()
        {
            // Columns and Rows are created empty here because questions are added as columns later
            // and rows are filled just below.
            Matrix = new Question()
            {
                Type = QuestionType.matrixdropdown,
                Columns = new List<Question>(),
                Rows = new List<ItemValue>(),
            };
            object oResult = Matrix;
            // The matrix is placed on the page first; its rows and settings are filled in
            // afterwards on the same instance.
            Page.Elements.Add(Matrix);

            Matrix.Name = Utilities.MATRIX_NAME;
            // Fixed layout settings for the matrix; they go into AdditionalData and are serialized
            // with the question.
            Matrix.AdditionalData = new Dictionary<string, JToken>()
            {
                { "hideNumber", true },
                { "titleLocation", "hidden" },
                { "columnColCount", 1 },
                { "columnMinWidth", "220px" },
                { "rowTitleWidth", "220px" },
                { "horizontalScroll", false }
            };

            // Each row id is resolved through the root; ids whose object does not exist are
            // skipped, so the matrix can have fewer rows than MappingInfo.Rows.
            foreach (JToken sObjectID in MappingInfo.Rows)
            {
                INorvedexObject mgobj = MgobjRoot.GetObjectFromId(sObjectID.ToString());
                if (mgobj.Exists())
                {
                    // The row value is the object id string and the displayed text is the object's
                    // short name.
                    ItemValue itemValue = new ItemValue()
                    {
                        Text = mgobj.GetPropertyValue(Utilities.MA_ShortName, "ASCII"),
                        Value = sObjectID.ToString()
                    };
                    Matrix.Rows.Add(itemValue);
                }
            }
            return oResult;
        }

        private void SerializeQuestion(INorvedexObject mgobjQuestion, object parent)
        {
            string questionType = mgobjQuestion.GetPropertyValue(Utilities.MA_Question_Type, "ASCII");
            // A question with no type code produces no element at all.
            if (questionType == "") return;

            // Answers are sorted by MA_Order; each branch below filters this collection for the
            // answer kind it needs.
            INorvedexCollection mgColAnswer = mgobjQuestion.GetCollection(Utilities.MAE_Answer, 1, Utilities.MA_Order, 1, null);

            // The "MT" branch uses no single answer: visibility is checked on the question alone,
            // then each unique-value answer becomes one text item.
            if (questionType == "MT")
            {
                if (IsDisplayQuestion(mgobjQuestion, null))
                {
                    Question question = CreateSurveyJsQuestion(mgobjQuestion, parent, questionType, null);
                    INorvedexCollection colAnswer = mgColAnswer.Filter(Utilities.MC_UNIQUE_VALUE);
                    SerializeMultipleTextAnswer(question, colAnswer);
                }
            }
            else if (questionType == "MV")
            {
                // "MV" uses only the first multiple-value answer; if none exists, the question is
                // left out.
                var mgobjMAC = mgColAnswer.Filter(Utilities.MC_Multiple_VALUE).Item(1);
                if (mgobjMAC.Exists() && IsDisplayQuestion(mgobjQuestion, mgobjMAC))
                {
                    var mgobjCollectionType = mgobjMAC.GetCollection(Utilities.MAE_Collection_Type, 1, null, 1, null).Item(1);
                    Question question = CreateSurveyJsQuestion(mgobjQuestion, parent, questionType, mgobjMAC);

                    SerializeCollectionAnswer(question, mgobjCollectionType, mgobjMAC);
                }
            }
            else if (questionType == "O")
            {

                // "O" uses the first unique-value answer, and the referenced metaclass of that
                // answer decides between a file upload and an object picker.
                var mgobjUniqueValue = mgColAnswer.Filter(Utilities.MC_UNIQUE_VALUE).Item(1);

                if (mgobjUniqueValue.Exists() && IsDisplayQuestion(mgobjQuestion, mgobjUniqueValue)
                    && IsDisplayQuestion(mgobjQuestion, mgobjUniqueValue))
                {

                    var mgobjReferencedMetaclass = mgobjUniqueValue.GetCollection(Utilities.MAE_Referenced_MetaClass, 1, null, 1, null).Item(1);
                    Question question = CreateSurveyJsQuestion(mgobjQuestion, parent, questionType, mgobjUniqueValue);

                    SerializeObjectAnswer(question, mgobjReferencedMetaclass, mgobjUniqueValue);
                }
            }
            else
            {
                // Every other type code uses the first unique-value answer, whose possible values
                // become the choices.
                var mgobjUniqueValue = mgColAnswer.Filter(Utilities.MC_UNIQUE_VALUE).Item(1);
                if (mgobjUniqueValue.Exists() && IsDisplayQuestion(mgobjQuestion, mgobjUniqueValue))
                {
                    Question question = CreateSurveyJsQuestion(mgobjQuestion, parent, questionType, mgobjUniqueValue);
                    SerializeUniqueAnswer(question, mgobjUniqueValue);
                }
            }
        }

        private Question CreateSurveyJsQuestion(INorvedexObject mgobjQuestion, object parent, string sQuestionType, INorvedexObject mgobjAnswer)
        {
            Question question;

            // The parent below can only be a Paige or a Question(Survey Panel).
            if (MappingInfo.IsMatrix)
            {
                // In matrix mode the parent is the matrix, and the new question becomes one of its
                // columns instead of a page or panel element.
                question = new Question();
                ((Question)parent).Columns.Add(question);
            }
            else
            {
                // Otherwise the parent is either the page or a panel question, and the element is
                // created through that parent's CreateElement.
                question = parent is Page ? ((Page)parent).CreateElement() : ((Question)parent).CreateElement() ;
            }
            // Added before its properties are filled; FormatExpressions later walks every question
            // in this set.
            ListQuestions.Add(question);

            if (mgobjAnswer != null)
            {
                // "MT" questions are passed a null answer, so they get no AnswerId.
                question.AnswerId = mgobjAnswer.NorvedexUnnammedField();
            }
            // Update question property values
            UpdateQuestionProperties(question, mgobjQuestion, sQuestionType, mgobjAnswer);

            return question;
        }

        private void UpdateQuestionProperties(Question question, INorvedexObject mgobjQuestion, string sQuestionType, INorvedexObject mgobjAnswer)
        {
            question.IdAbs = mgobjQuestion.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");
            string shortName = mgobjQuestion.GetPropertyValue(Utilities.MA_ShortName, "ASCII");
            string titleText = mgobjQuestion.GetPropertyValue(Utilities.MA_TitleText, "display");
            // Instances name questions by absolute id and templates by short name; the name is
            // what SurveyJs stores answers under.
            if (MappingInfo.IsInstance)
            {
                question.Name = question.IdAbs;
            }
            else
            {
                question.Name = shortName;
            }

            // Title text wins; instances fall back to the short name, while templates without
            // title text leave Title unset.
            if (!string.IsNullOrEmpty(titleText))
            {
                question.Title = titleText;
            }
            else if (MappingInfo.IsInstance)
            {
                question.Title = shortName;
            }

            // The type is set before the mapped properties, so the type-dependent code further on
            // sees the final type.
            UpdateQuestionType(question, sQuestionType);

            // For each mapped attribute, the raw ASCII value is checked for emptiness; only a
            // non-empty value is read again through GetValueByFormat and written by reflection to
            // the Question property that the entry's value names.
            foreach (var item in Utilities.mappingProperties)
            {
                dynamic value = mgobjQuestion.GetPropertyValue(item.Key, "ASCII");
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                PropertyInfo propertyInfo = typeof(Question).GetProperty(item.Value);
                value = Utilities.GetValueByFormat(mgobjQuestion, item.Key, propertyInfo);

                propertyInfo.SetValue(question, value);
            }

            // A required flag already set by the mapped properties is kept; otherwise, for an
            // instance with a node, the question becomes required if the mandatory condition on
            // the question or on its answer evaluates to true.
            if (question.IsRequired == false && MappingInfo.IsInstance && MappingInfo.Node != null)
            {
                question.IsRequired = IsMandatoryConditionValid(mgobjQuestion) || (mgobjAnswer != null && IsMandatoryConditionValid(mgobjAnswer));
            }

            // ExtendedProperties may have been filled by the mapped properties above; it is parsed
            // into AdditionalData, or an empty dictionary is used so AdditionalData is never null.
            IDictionary<string, JToken> extendedProperties = GetExtendedProperties(question.ExtendedProperties);
            if (extendedProperties != null)
            {
                question.AdditionalData = extendedProperties;
            } else
            {
                question.AdditionalData = new Dictionary<string, JToken>();
            }
            // Matrix columns get a default width of 300px unless the extended properties already
            // give one.
            if (MappingInfo.IsMatrix && !question.AdditionalData.ContainsKey("width"))
            {
                question.AdditionalData.Add("width", "300px");
            }

        }

        /// <summary>
        /// Returns null for an empty string or for JSON that fails to parse; for example,
        /// {"width":"200px"} gives a dictionary with one "width" entry.
        /// </summary>
        private IDictionary<string, JToken> GetExtendedProperties(string extendedProperties)
        {
            if (!string.IsNullOrEmpty(extendedProperties))
            {
                try
                {
                    return JsonConvert.DeserializeObject<IDictionary<string, JToken>>(extendedProperties);
                }
                catch (Exception ex)
                {
                    // A parse error is printed through the root and not rethrown, so bad JSON
                    // never stops the serialization.
                    MgobjRoot.PrintMessage(ex.Message);
                }
            }
            return null;
        }

        private void UpdateQuestionType(Question question, string sQuestionType)
        {
            // Maps the stored type code to a SurveyJs type; an unknown code leaves the type unset.
            switch (sQuestionType)
            {
                case "B":
                    SetType(question, QuestionType.boolean);
                    break;
                case "A":
                    SetType(question, QuestionType.comment);
                    break;
                case "EN":
                case "OK":
                    SetType(question, QuestionType.dropdown);
                    break;
                case "DF":
                    SetType(question, QuestionType.multipletext);
                    break;
                case "EV":
                    SetType(question, QuestionType.radiogroup);
                    break;
                case "CB":
                    SetType(question, QuestionType.checkbox);
                    break;
                case "MT":
                    SetType(question, QuestionType.multipletext);
                    break;
                case "RT":
                    SetType(question, QuestionType.rating);
                    break;
                case "X":
                    SetType(question, QuestionType.text);
                    break;
                case "Z":
                    SetType(question, QuestionType.text);
                    // "Z" and "DT" both become text questions, told apart only by InputType.
                    question.InputType = InputType.number;
                    break;
                case "DT":
                    SetType(question, QuestionType.text);
                    question.InputType = InputType.date;
                    break;
                case "MV":
                case "O":
                    // "MV" and "O" start as object questions; the answer handlers may later switch
                    // them to file.
                    SetType(question, QuestionType.@object);
                    break;
                default:
                    break;
            }
            // Called for every code, including unknown ones, after the type has been set.
            question.InitializeCollectionProperties();
        }

        private void SerializeObjectAnswer(Question question, INorvedexObject objectType, INorvedexObject mgobjUniqueValue)
        {
            // If the referenced metaclass is the business-document class, the question becomes a
            // single-file upload; otherwise it becomes a single-selection object picker.
            if (objectType.Exists() && Utilities.IsSameId(MgobjRoot, objectType.NorvedexUnnammedField(), Utilities.MC_Business_Document))
            {
                SetType(question, QuestionType.file);
                question.StoreDataAsText = false;
                question.AllowImagesPreview = false;
                question.ShowPreview = false;
                question.AllowMultiple = false;
                question.MaxSize = 0;
            }
            else
            {
                // ObjectType is empty when the answer has no referenced metaclass.
                question.ObjectType = objectType.Exists() ? objectType.GetPropertyValue(Utilities.MA_IdAbs, "ASCII") : "";
                question.MultiSelect = false;
            }
        }

        private void SerializeCollectionAnswer(Question question, INorvedexObject objectType, INorvedexObject mgobjMultipleValue)
        {
            // Same choice as for "O" answers, but the file upload allows several files, and the
            // object picker allows several selections.
            if (objectType.Exists() && Utilities.IsSameId(MgobjRoot, objectType.NorvedexField(), Utilities.MC_Business_Document))
            {
                SetType(question, QuestionType.file);
                question.StoreDataAsText = false;
                question.AllowImagesPreview = false;
                question.NeedConfirmRemoveFile = false;
                question.ShowPreview = false;
                question.AllowMultiple = true;
                question.MaxSize = 0;
            }
            else
            {
                question.ObjectType = objectType.Exists() ? objectType.GetPropertyValue(Utilities.MA_IdAbs, "ASCII") : "";
                question.MultiSelect = true;
            }
        }

        private void SerializeMultipleTextAnswer(Question question, INorvedexCollection mgcolUniqueAnswers)
        {
            foreach (INorvedexObject mgobjAnswer in mgcolUniqueAnswers)
            {
                // Templates keep every answer; instances drop answers whose exclusion condition
                // evaluates to true.
                if (MappingInfo.IsInstance == false || IsDisplayConditionValid(mgobjAnswer))
                {
                    CreateMultipleText(mgobjAnswer, question);
                }
            }
        }

        private void SerializeUniqueAnswer(Question question, INorvedexObject mgobjAnswer)
        {
            using (var colPAV = mgobjAnswer.GetCollection(Utilities.MAE_PossibleAnswerValue, 1, Utilities.MA_Order, 1, null))
            {
                // Checkbox questions get no default value.
                if (GetType(question) != QuestionType.checkbox)
                {
                    string str = mgobjAnswer.GetPropertyValue(Utilities.MA_Default_Value, "ASCII");
                    if (GetType(question) == QuestionType.boolean)
                    {
                        // A boolean default is "true" only for "1"; any other value, including
                        // empty, gives "false".
                        if (str == "1")
                        {
                            question.DefaultValue = "true";
                        }
                        else
                        {
                            question.DefaultValue = "false";
                        }
                    }
                    else if (str != "")
                    {
                        // For other types, a non-empty default is copied as stored and an empty
                        // one leaves DefaultValue unset.
                        question.DefaultValue = str;
                    }
                }

                // Each possible answer value, sorted by MA_Order, becomes one choice and is
                // disposed once it has been added.
                foreach (var mgobjMAV in colPAV)
                {
                    using (mgobjMAV)
                    {
                        CreateChoice(question, mgobjMAV);
                    }
                }
            }
        }

        private void CreateMultipleText(INorvedexObject mgobjAnswer, Question question)
        {
            // The item is created through the question itself, so it is already attached when its
            // properties are set.
            MultipleTextItem item = question.CreateItem();
            item.Title = Utilities.GetPropertyValue(mgobjAnswer, Utilities.MA_ShortName);
            item.IdAbs = mgobjAnswer.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");

            string sDataType = mgobjAnswer.GetPropertyValue(Utilities.MA_ValueDataType, "ASCII");
            // Only "Z" and "DT" change the input type; any other data type keeps the item's
            // default.
            if (sDataType == "Z")
            {
                item.InputType = InputType.number;
            }
            else if (sDataType == "DT")
            {
                item.InputType = InputType.date;
            }

            SetRequiredProperty(mgobjAnswer, item);

            IDictionary<string, JToken> extendedProperties = GetExtendedProperties(mgobjAnswer.GetPropertyValue(Utilities.MA_SurveyJSProperties, "display"));
            if (extendedProperties != null)
            {
                item.AdditionalData = extendedProperties;
            }
        }

        private void SetRequiredProperty(INorvedexObject mgobjAnswer, MultipleTextItem item)
        {
            // "Y" makes the item required; otherwise an instance with a node uses the mandatory
            // condition, and in any other case IsRequired is left as it was.
            if (mgobjAnswer.GetPropertyValue(Utilities.MA_MandatoryElement, "ASCII") == "Y")
            {
                item.IsRequired = true;
            }
            else if (MappingInfo.IsInstance && MappingInfo.Node != null)
            {
                item.IsRequired = IsMandatoryConditionValid(mgobjAnswer);
            }
        }

        private void CreateChoice(Question question, INorvedexObject mgobjMav)
        {
            // The stored internal value becomes the choice value and the short name becomes its
            // displayed text.
            ItemValue item = new ItemValue()
            {
                Value = mgobjMav.GetPropertyValue(Utilities.MA_Internal_Value, "ASCII"),
                Text = Utilities.GetPropertyValue(mgobjMav, Utilities.MA_ShortName),
                IdAbs = mgobjMav.GetPropertyValue(Utilities.MA_IdAbs, "ASCII")
            };
            // not use anymore with Surveyjs
            string sPointsValue = mgobjMav.GetPropertyValue(Utilities.MA_Answer_Value, "ASCII");
            double dPointsValue;
            if(sPointsValue!="")
            {
                double.TryParse(mgobjMav.GetPropertyValue(Utilities.MA_Answer_Value, "internal"), out dPointsValue);
            }
                
            // Extended properties replace the item's additional data only when they parse;
            // otherwise the item keeps its default.
            IDictionary<string, JToken> extendedProperties = GetExtendedProperties(mgobjMav.GetPropertyValue(Utilities.MA_SurveyJSProperties, "display"));
            if (extendedProperties != null)
            {
                item.AdditionalData = extendedProperties;
            }
            question.CreateChoice(item);
        }

        private void SerializeQuestionGroup(INorvedexObject mgobjQuestionGroup, object source)
        {
            // Stays false unless a panel is created below and its Is_Specific value parses as
            // true.
            bool isSpecific = false;
            if (IsDisplayQuestionGroup(mgobjQuestionGroup))
            {
                // When the source is not the page (a panel or the matrix), the group's questions
                // go directly into the source with no nested panel.
                object destination = source;
                Page paige = source as Page;
                if (paige != null)
                {
                    destination = paige.CreateElement();
                    // The panel is tracked like a question so FormatExpressions also handles it.
                    ListQuestions.Add((Question)destination);
                    // isSpecific becomes true only when the Is_Specific value parses as true.
                    UpdatePanelProperties(mgobjQuestionGroup, (Question)destination, ref isSpecific);
                }
                // The group's questions are sorted by MA_Order, and each is disposed once
                // serialized.
                using (INorvedexCollection colQuestions = mgobjQuestionGroup.GetCollection(Utilities.MAE_Question, 1, Utilities.MA_Order, 1, null))
                {
                    foreach (var mgobjQuestion in colQuestions)
                    {
                        using (mgobjQuestion)
                        {
                            SerializeQuestion(mgobjQuestion, destination);
                        }
                    }
                }
                // Check if questiongroup is specific to the actor and if it's an instance of a questionnaire that has been created
                // from a reference questionnaire.
                if (isSpecific && MappingInfo.IsInstance && MappingInfo.Node != null)
                {
                    // Check here if we have an X-Query collecting specific elements. If so, call
                    // serialize element with that query.
                    INorvedexObject mgobjCollectingQuery = mgobjQuestionGroup.GetCollection(Utilities.MAE_Collecting_Query, 1, null, 1, null).Item(1);
                    // When a collecting query exists, the node's elements returned by that query
                    // are serialized; they go through SerializeElements, so they land on the page
                    // and not in this panel.
                    if (mgobjCollectingQuery.Exists())
                    {
                        SerializeElements(MappingInfo.Node, mgobjCollectingQuery.NorvedexUnnammedField());
                    }
                    else if (MappingInfo.AssessedObject != null)
                    {
                        // no x-query : add all the motivation questionnaire corresponding to the AO types.
                        INorvedexObject mgobjQuestTemplate = GetActualQuestionnaireTemplate(mgobjQuestionGroup);
                        // A null result means no questionnaire of the assessed object has the same
                        // motive, and nothing is added.
                        if (mgobjQuestTemplate != null)
                        {
                            // The matching template's elements are added to the page, after the
                            // current panel.
                            SerializeElements(mgobjQuestTemplate);
                            IDictionary<string, JToken> surveyJSProperties = GetExtendedProperties(mgobjQuestTemplate.GetPropertyValue(Utilities.MA_SurveyJSProperties, "display"));
                            if (surveyJSProperties != null)
                            {
                                // This replaces the survey-level additional data set in
                                // UpdateSurveyProperties.
                                Survey.AdditionalData = surveyJSProperties;
                            }
                        }
                    }
                }

            }
        }

        private INorvedexObject GetActualQuestionnaireTemplate(INorvedexObject mgobjQuestTemplate)
        {
            // Only the group's first motive is compared; without one, null is returned.
            INorvedexObject refMotivation = mgobjQuestTemplate.GetCollection(Utilities.MAE_System_Questionning_Motive, 1, null, 1, null).Item(1);
            if (refMotivation.Exists())
            {
                // Candidates are the assessed object's linked elements that are questionnaire
                // templates.
                INorvedexCollection colAO = MappingInfo.AssessedObject.GetCollection(Utilities.MAE_QuestionnaireGroup_From_AssessedObjet, 1, null, 1, null)
                    .Filter(Utilities.MC_QUESTIONNAIRE_TEMPLATE);
                foreach (INorvedexObject mgobjQT in colAO)
                {
                    INorvedexObject actualMotivation = mgobjQT.GetCollection(Utilities.MAE_System_Questionning_Motive, 1, null, 1, null).Item(1);
                    // The first candidate whose motive has the same id wins, so later matches are
                    // ignored.
                    if (Utilities.IsSameId(mgobjQuestTemplate.Root, refMotivation.NorvedexUnnammedField(), actualMotivation.NorvedexUnnammedField()))
                    {
                        return mgobjQT;
                    }
                }
            }
            return null;
        }

        private void UpdatePanelProperties(INorvedexObject mgobjQuestionGroup, Question panel, ref bool isSpecific)
        {
            // A question group is mapped as a SurveyJs panel, stored as a Question of type panel.
            panel.Type = QuestionType.panel;
            panel.IdAbs = mgobjQuestionGroup.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");
            panel.Name = mgobjQuestionGroup.GetPropertyValue(Utilities.MA_ShortName, "ASCII");
            panel.Title = Utilities.GetPropertyValue(mgobjQuestionGroup, Utilities.MA_TitleText);
            panel.Description = Utilities.GetPropertyValue(mgobjQuestionGroup, Utilities.MA_Comment);
            bool value;
            // bool.TryParse accepts "True" or "false" in any case; any other value, such as "1" or
            // empty, leaves both Specific and isSpecific unchanged.
            if (bool.TryParse(mgobjQuestionGroup.GetPropertyValue(Utilities.MA_Is_Specific, "internal"), out value))
            {
                panel.Specific = value;
                isSpecific = value;
            }
            INorvedexObject mgobjMotivation = mgobjQuestionGroup.GetCollection(Utilities.MAE_System_Questionning_Motive, 1, null, 1, null).Item(1);
            if (mgobjMotivation.Exists())
            {
                // Panel Motivation and Query store the absolute ids of the first linked motive and
                // collecting query, when they exist.
                panel.Motivation = mgobjMotivation.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");
            }
            INorvedexObject mgobjCollectingQuery = mgobjQuestionGroup.GetCollection(Utilities.MAE_Collecting_Query, 1, null, 1, null).Item(1);
            if (mgobjCollectingQuery.Exists())
            {
                panel.Query = mgobjCollectingQuery.GetPropertyValue(Utilities.MA_IdAbs, "ASCII");
            }
            // Unlike the other readers of these properties, this one reads the value in "ASCII"
            // format rather than "display".
            IDictionary<string, JToken> surveyJSProperties = GetExtendedProperties(mgobjQuestionGroup.GetPropertyValue(Utilities.MA_SurveyJSProperties, "ASCII"));
            if (surveyJSProperties != null)
            {
                panel.AdditionalData = surveyJSProperties;
            }
            panel.InitializeCollectionProperties();
        }

        private bool IsDisplayQuestion(INorvedexObject mgobjQuestion, INorvedexObject mgobjAnswer)
        {
            // A question is hidden when its own exclusion condition, or that of its answer when
            // one is given, evaluates to true.
            if (IsDisplayConditionValid(mgobjQuestion) == false || (mgobjAnswer != null && IsDisplayConditionValid(mgobjAnswer) == false))
            {
                return false;
            }
            // Outside delegation every remaining question is shown; in delegation only questions
            // whose delegation flag is exactly "Y" are shown.
            return !MappingInfo.InDelegation || mgobjQuestion.GetPropertyValue(Utilities.MA_DelegationAllowed, "ASCII") == "Y" ? true : false;
        }

        /// <summary>
        /// Test question group's exclusion condition if we are dealing with questionnaire instance(with a possible actor to filter on).
        /// </summary>
        /// <param name="mgobjQuestionGroup"></param>
        /// <returns>false if exclusion condition not empty and set to true. </returns>
        private bool IsDisplayQuestionGroup(INorvedexObject mgobjQuestionGroup)
        {
            return IsDisplayConditionValid(mgobjQuestionGroup);
        }

        /// <summary>
        /// Apply the exclusion condition on the specified norvedex object with the given actor.
        /// </summary>
        /// <param name="megaobject">The question group or the question answer concerned.</param>
        /// <returns></returns>
        private bool IsDisplayConditionValid(INorvedexObject megaobject)
        {
            // Templates, and instances without a node, skip the test and show every element.
            if (MappingInfo.IsInstance && MappingInfo.Node != null)
            {
                // Only the first exclusion condition linked to the element is evaluated.
                INorvedexObject mgobjCondition = megaobject.GetCollection(Utilities.MAE_Exclude_Condition, 1, null, 1, null).Item(1);
                if (mgobjCondition.Exists())
                {
                    // The condition is evaluated against the node being assessed. A true result
                    // excludes the element, because the caller hides the element only when this
                    // returns false.
                    return !((INorvedexItem)MappingInfo.Node).CallFunctionValue("~oWbUFn7B2PI0[ApplyTest]", mgobjCondition.NorvedexUnnammedField(), null, null, null, null, null);
                }
            }
            return true;
        }

        /// <summary>
        /// The mandatory test has the opposite sense to the exclusion test: the result is returned
        /// as is, and no node or no condition gives false.
        /// </summary>
        private bool IsMandatoryConditionValid(INorvedexObject megaobject)
        {
            if (MappingInfo.IsInstance && MappingInfo.Node != null)
            {
                INorvedexObject mgobjCondition = megaobject.GetCollection(Utilities.MAE_Pre_MandatoryCondition, 1, null, 1, null).Item(1);
                if (mgobjCondition.Exists())
                {
                    return ((INorvedexItem)MappingInfo.Node).CallFunctionValue("~oWbUFn7B2PI0[ApplyTest]", mgobjCondition.NorvedexUnnammedField(), null, null, null, null, null);
                }
            }
            return false;
        }

        /// <summary>
        /// Matrix columns carry their type in CellType; for example, a "B" question in matrix mode
        /// is read back as CellType boolean.
        /// </summary>
        private QuestionType? GetType(Question question)
        {
            if (MappingInfo.IsMatrix)
            {
                return question.CellType;
            }
            return question.Type;
        }

        /// <summary>
        /// Writes to CellType in matrix mode and to Type otherwise, matching GetType so each pair
        /// reads and writes the same property.
        /// </summary>
        private void SetType(Question question, QuestionType? type)
        {
            if (MappingInfo.IsMatrix)
            {
                question.CellType = type;
            }
            else
            {
                question.Type = type;
            }
        }

        #endregion
    }
}
