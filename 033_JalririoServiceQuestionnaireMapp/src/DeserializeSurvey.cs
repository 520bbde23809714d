using System;
using System.Collections.Generic;
using System.Linq;
using Jalririo.ApplicationServer.Services;
using MDR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Writes a survey design into the repository as a questionnaire template. Identifiers assigned
    /// during the write are put back into the design objects, so later steps can resolve them.
    /// </summary>
    public class DeserializeSurvey
    {
        private INorvedexRoot MgobjRoot;
        private HashSet<string> ListQuestions;
        private HashSet<string> ListAnswers;
        private HashSet<string> ListMavValues;
        public ResponseContent Content;

        /// <summary>
        /// Every outcome is reported through responseContent; nothing is thrown to the caller. IsOK
        /// is set only after every step has finished.
        /// </summary>
        public void Deserialize(string json, INorvedexRoot root, ResponseContent responseContent)
        {
            Content = responseContent;
            try
            {
                Survey survey = JsonConvert.DeserializeObject<Survey>(json);
                MgobjRoot = root;
                ListAnswers = new HashSet<string>();
                ListMavValues = new HashSet<string>();

                // The template is written first because its identifier and its group element
                // collection are needed for everything below.
                INorvedexObject mgobjQuestTemplate = UpdateQuestionnaireTemplateProperties(survey);

                Utilities.InitializeMappingProperties(false);
                // Only the first page is read. A survey with no pages makes ElementAt throw, and
                // the general handler below reports it.
                Page page = survey.Pages.ElementAt(0);
                IList<Question> questions = page.Elements;
                string idQuestionnaire = mgobjQuestTemplate.GetPropertyValue(Utilities.MA_IdAbs);
                using (INorvedexCollection mgcolQuestionnaireGroupElement = mgobjQuestTemplate.GetCollection(Utilities.MAE_QuestionnaireGroupElement))
                {
                    // Top-level questions are ordered from 0, while multiple text items and
                    // choices are ordered from 1.
                    int order = 0;
                    // Collects the identifiers of every question and panel met during this pass.
                    // DeleteUnusedObjects then treats anything outside this set as removed from
                    // the design.
                    ListQuestions = new HashSet<string>();
                    foreach (Question question in questions)
                        BrowseQuestion(question, mgcolQuestionnaireGroupElement, order++);
                    // Runs only after all questions are browsed, so no element that is still in
                    // the design gets deleted.
                    DeleteUnusedObjects(mgcolQuestionnaireGroupElement, ListQuestions);
                }

                // Must run after the browse. GetOrCreateQuestion writes new identifiers back into
                // question.IdAbs, and the expression rewrite and the lookups here depend on them.
                FormatExpressions(mgobjQuestTemplate, survey, page);

                Content.IdQuestionnaire = idQuestionnaire;
                Content.IsOK = true;
            }
            catch (InvalidOperationException e)
            {
                Content.Message = e.Message;
                Content.ErrorType = "None";
            }
            catch (Exception e)
            {
                Content.Message = e.Message;
            }
        }

        /// <summary>
        /// Update all MQL expression in Survey json by replace expression id with puplic id (shortname).
        /// </summary>
        /// <param name="mgobjQuestTemplate">The concrete object of the Questionnaire template</param>
        /// <param name="survey">The survey that you try to store</param>
        /// <param name="page">The page that stores all </param>
        private void FormatExpressions(INorvedexObject mgobjQuestTemplate, Survey survey, Page page)
        {
            List<Question> questions = new List<Question>();
            foreach (Question question in page.Elements)
            {
                questions.Add(question);
                if (question.Type == QuestionType.panel && question.Elements != null)
                {
                    foreach (Question subQuestion in question.Elements)
                        questions.Add(subQuestion);
                }
            }

            // Survey-level triggers are rewritten, and the template's settings are stored again so
            // they hold the rewritten form.
            Utilities.ReplaceJsonArrayExpression(survey.AdditionalData, questions, "triggers");
            UpdateElementSetting(mgobjQuestTemplate, survey.AdditionalData);

            foreach (Question question in questions)
            {
                IDictionary<string, JToken> additionalDataQuestion = question.AdditionalData;

                Utilities.ReplaceJsonObjectExpression(additionalDataQuestion, questions);
                Utilities.ReplaceJsonArrayExpression(additionalDataQuestion, questions, "validators");
                // Looked up by question.IdAbs, which the browse set for newly created questions.
                UpdateElementSetting(MgobjRoot.GetObjectFromId("~" + question.IdAbs), additionalDataQuestion);
            }
        }

        /// <summary>
        /// Sets the value of a property given (IdProperty).
        /// </summary>
        /// <param name="megaobject">The norvedex object.</param>
        /// <param name="idProperty">The property id.</param>
        /// <param name="value">The value that you intend to update.</param>
        /// <param name="isMandatory">This element is mandatory.</param>
        private void SetPropertyValue(INorvedexObject megaobject, string idProperty, dynamic value, bool isMandatory = false)
        {
            // Double quotes become single quotes only when the target is the short name.
            bool isShortName = idProperty == Utilities.MA_ShortName;
            if (value == null)
                if (!isMandatory)
                    megaobject.SetPropertyValue(idProperty, "");
                else { }
            else if (value is JValue)
            {
                if(value.ToString() != "" || !isMandatory)
                    megaobject.SetPropertyValue(idProperty, FormatName(value.ToString(), isShortName));
            }
            else if (value is JToken)
            {
                // A localized object with no "default" key leaves the base value unchanged and
                // updates translations only.
                if (value["default"] != null)
                    megaobject.SetPropertyValue(idProperty, FormatName(value["default"].ToString(), isShortName));
                foreach (KeyValuePair<string, string> pair in Utilities.GetLanguages())
                {
                    if (value[pair.Key] != null)
                        megaobject.GetAttribute(idProperty).Translate(pair.Value).SetValue(FormatName(value[pair.Key].ToString(), isShortName));
                }
            }
            else{
                megaobject.SetPropertyValue(idProperty, FormatName(value, isShortName));
            }
        }

        /// <summary>
        /// Updates the questionnaire template properties.
        /// </summary>
        /// <param name="survey">The survey object that you intend to insert.</param>
        /// <returns>The mga object that represent this questionnaire template.</returns>
        private INorvedexObject UpdateQuestionnaireTemplateProperties(Survey survey)
        {
            INorvedexObject mgobjQuestTemplate;
            INorvedexCollection colMgf = MgobjRoot.GetCollection(Utilities.MC_QUESTIONNAIRE_TEMPLATE);
            if (String.IsNullOrEmpty(survey.IdAbs))
                mgobjQuestTemplate = colMgf.Create();
            else
                mgobjQuestTemplate = colMgf.Item("~" + survey.IdAbs);

            JToken title = survey.Title;
            JToken description = survey.Description;

            string templateName = GetDefaultLanguageValue(title);
            if (templateName != null)
                SetName(mgobjQuestTemplate, templateName);
            SetPropertyValue(mgobjQuestTemplate, Utilities.MA_Comment, description);

            // Only an explicit true stores "Y". Both false and a missing value store "N".
            bool? inJson_CloseSurveyAtCompletion = survey.TriggerTransitionAtClose;
            string inJson_CreationMode = survey.CreationMode;

            INorvedexObject Presentation = GetOrCreatePresentation(mgobjQuestTemplate);
            if(inJson_CloseSurveyAtCompletion == true)
            {
                Presentation.SetPropertyValue(Utilities.MA_Trigger_Transition_At_Close, "Y");
            }
            else{
                Presentation.SetPropertyValue(Utilities.MA_Trigger_Transition_At_Close, "N");
            }
            // A missing or empty creation mode falls back to "1".
            if (!string.IsNullOrEmpty(inJson_CreationMode))
                Presentation.SetPropertyValue(Utilities.MA_Creation_Mode, inJson_CreationMode);
            else
                Presentation.SetPropertyValue(Utilities.MA_Creation_Mode, "1");

            UpdateElementSetting(mgobjQuestTemplate, survey.AdditionalData);
            return mgobjQuestTemplate;
        }

        /// <summary>
        /// Reuses the first presentation if one exists. A new one takes the template's short name.
        /// </summary>
        private INorvedexObject GetOrCreatePresentation(INorvedexObject mgobjQuestionnaireTemplate)
        {
            using (INorvedexCollection Coll = mgobjQuestionnaireTemplate.GetCollection(Utilities.MAE_Presentation))
            {
                INorvedexObject norvedexObject = Coll.Item(1);
                if (norvedexObject.Exists())
                    return norvedexObject;
                return Coll.Create(mgobjQuestionnaireTemplate.GetPropertyValue(Utilities.MA_ShortName));
            }
        }

        #region "Una question"
        /// <summary>
        /// A plain value returns as is, an object returns its "default" entry, and null returns
        /// null.
        /// </summary>
        private string GetDefaultLanguageValue(JToken value)
        {
            if (value is JValue)
                return value.ToString();
            if (value != null)
                return value["default"]?.ToString();
            return null;
        }

        /// <summary>
        /// Browses the question.
        /// </summary>
        /// <param name="question">The question object that you create.</param>
        /// <param name="mgcolQuestions">The mga collection questionnaire group element.</param>
        /// <param name="orderQuestion">The order in mga collection.</param>
        private void BrowseQuestion(Question question, INorvedexCollection mgcolQuestions, int orderQuestion)
        {
            string id = question.IdAbs;
            QuestionType? type = question.Type;
            string questionName = question.Name;
            JToken title = question.Title;
            if (type != null)
            {
                using (INorvedexObject mgobjQuestion = GetOrCreateQuestion(mgcolQuestions, question))
                {
                    // The position within the parent collection is stored each time, so reordering
                    // in the editor is kept.
                    mgobjQuestion.SetPropertyValue(Utilities.MA_Order, orderQuestion);
                    Type questionType = typeof(Question);
                    if (type != QuestionType.panel)
                    {
                        if (title != null)
                            SetPropertyValue(mgobjQuestion, Utilities.MA_TitleText, title);


                        // Reset per question, because BrowseItems deletes the answers of this
                        // question that are not in the set.
                        ListAnswers = new HashSet<string>();
                        foreach (KeyValuePair<string, string> pair in Utilities.mappingProperties)
                        {
                            // Each mapped property is read by reflection. A key in
                            // mappingProperties with no matching Question property throws here.
                            dynamic value = questionType.GetProperty(pair.Key).GetValue(question);
                            SetPropertyValue(mgobjQuestion, pair.Value, value);
                        }
                        UpdateElementSetting(mgobjQuestion, question.AdditionalData);

                        using (INorvedexCollection mgcolAnswers = mgobjQuestion.GetCollection(Utilities.MAE_Answer))
                        {
                            INorvedexObject mgobjAnswer = null;

                            if (type != QuestionType.panel)
                            {
                                if (type != QuestionType.multipletext)
                                {
                                    if (type != QuestionType.@object)
                                    {
                                        if (type != QuestionType.file)
                                        {
                                            // Get or create the mga object representing the answer of the Unique value meta-class
                                            mgobjAnswer = GetOrCreateAnswer(mgcolAnswers, questionName, "", true);

                                            if (type != QuestionType.checkbox)
                                            {
                                                if (type == QuestionType.boolean)
                                                {
                                                    // Booleans store "1" only for a default of exactly
                                                    // "true". Any other value, or none, stores an empty
                                                    // value.
                                                    if (question.DefaultValue != null && question.DefaultValue == "true")
                                                        mgobjAnswer.SetPropertyValue(Utilities.MA_Default_Value, "1");
                                                    else
                                                        mgobjAnswer.SetPropertyValue(Utilities.MA_Default_Value, "");
                                                }
                                                else if(question.DefaultValue != null)
                                                    mgobjAnswer.SetPropertyValue(Utilities.MA_Default_Value, question.DefaultValue);
                                            }

                                            using (mgobjAnswer)
                                            {
                                                // Set the type of the question
                                                if (type != null)
                                                    switch (type)
                                                    {
                                                        case QuestionType.text:
                                                            SetTypeForSingleInputQuestion(question, mgobjQuestion, mgobjAnswer);
                                                            break;
                                                        case QuestionType.dropdown:
                                                            SetTypeForQuestion(mgobjQuestion, mgobjAnswer, "EN", "EN");
                                                            BrowseChoices(question, mgobjAnswer);
                                                            break;
                                                        case QuestionType.radiogroup:
                                                            SetTypeForQuestion(mgobjQuestion, mgobjAnswer, "EV", "EV");
                                                            BrowseChoices(question, mgobjAnswer);
                                                            break;
                                                        case QuestionType.checkbox:
                                                            SetTypeForQuestion(mgobjQuestion, mgobjAnswer, "CB", "A");
                                                            BrowseChoices(question, mgobjAnswer);
                                                            break;
                                                        case QuestionType.comment:
                                                            SetTypeForQuestion(mgobjQuestion, mgobjAnswer, "A", "A");
                                                            break;
                                                        case QuestionType.boolean:
                                                            SetTypeForQuestion(mgobjQuestion, mgobjAnswer, "B", "B");
                                                            break;
                                                        case QuestionType.rating:
                                                            SetTypeForQuestion(mgobjQuestion, mgobjAnswer, "RT", "X");
                                                            break;
                                                    }
                                            }
                                            // The remaining branches handle only multiple text,
                                            // object and file questions.
                                            return;
                                        }
                                    }
                                }
                            }

                            if (type == QuestionType.multipletext)
                            {
                                // If the question is a multiple text question
                                mgobjQuestion.SetPropertyValue(Utilities.MA_Question_Type, "MT");
                                BrowseItems(question, mgcolAnswers);
                            }
                            else if (type == QuestionType.@object)
                                // If the question is an object
                                SetObjectQuestion(mgobjQuestion, question, mgcolAnswers, questionName);
                            else if (type == QuestionType.@file)
                                // If the question is a proof
                                SetFileQuestion(mgobjQuestion, question, mgcolAnswers, questionName);
                            return;
                        }
                    }
                    else
                        BrowsePanel(question, mgobjQuestion);
                }
            }
        }

        /// <summary>
        /// Gets or creates the question object exists on jalririo or not.
        /// </summary>
        /// <param name="mgcolQuestions">The MGA Collection of Questionnaire Group Element.</param>
        /// <param name="question">The question that you intend to insert into Jalririo Database.</param>
        /// <returns></returns>
        private INorvedexObject GetOrCreateQuestion(INorvedexCollection mgcolQuestions, Question question)
        {
            string idAbs = question.IdAbs;
            QuestionType? type = question.Type;
            string questionName = question.Name;
            string _idAbs = !string.IsNullOrEmpty(idAbs) ? "~" + idAbs : "";
            if (_idAbs != "")
            {
                var mgobj = MgobjRoot.GetObjectFromId(_idAbs);
                if (mgobj.Exists())
                {
                    // Registered before any deletion runs, so a question moved here from another
                    // panel is not removed.
                    ListQuestions.Add(mgobj.NorvedexUnnammedField());
                    mgcolQuestions.Add(mgobj);
                    var mgCol = mgcolQuestions.Item(mgobj.NorvedexUnnammedField()).GetPhysicalType();
                    SetName(mgCol, questionName);
                    return mgCol;
                }
            }

            string connCla;
            if (type == QuestionType.panel)
                connCla = Utilities.MC_QUESTION_GROUP;
            else
                connCla = Utilities.MC_QUESTION;

            // The "~" prefixed identifier from the design is reused for the new object when one
            // was given; an empty value lets the repository assign one.
            var mgQuestion = CreateObject(mgcolQuestions.Filter(connCla), _idAbs);
            SetName(mgQuestion, questionName);
            ListQuestions.Add(mgQuestion.NorvedexUnnammedField());
            // Written back so that the expressions and settings steps address this new object.
            question.IdAbs = mgQuestion.GetPropertyValue(Utilities.MA_IdAbs);
            return mgQuestion;
        }

        /// <summary>
        /// Creates the object in jalririo database.
        /// </summary>
        /// <param name="norvedexCollection">The mga collection.</param>
        /// <param name="id">The id that you want to assign to this object.</param>
        /// <returns>Return the object that you have created.</returns>
        private INorvedexObject CreateObject(INorvedexCollection norvedexCollection, string id)
        {
            if (id != "")
                return norvedexCollection.Create(id);
            return norvedexCollection.Create();
        }

        /// <summary>
        /// Sets the object question to the database.
        /// </summary>
        /// <param name="mgobjQuestion">The question mga Object.</param>
        /// <param name="question">The question that you regroup the informations.</param>
        /// <param name="mgcolAnswers">The collection of answers in this question.</param>
        /// <param name="name">The name of this question.</param>
        private void SetObjectQuestion(INorvedexObject mgobjQuestion, Question question, INorvedexCollection mgcolAnswers, string name)
        {
            if (String.IsNullOrEmpty(question.ObjectType))
            {
                // A missing object type is an error, except when computeCollectionMode is "2" or
                // "3". Those modes supply the collection another way.
                bool errMessAppear = true;
                if (question.AdditionalData != null && question.AdditionalData.TryGetValue("computeCollectionMode", out var managingList))
                {
                    errMessAppear = managingList.ToString() != "2" && managingList.ToString()!="3";
                }
                if(errMessAppear)
                    throw new InvalidOperationException(MgobjRoot.GetCodeTemplateValue("~N0WPr97YV9S8[You must specifiy an object type for the question]").Replace("[@QUESTION@]", question.Name));
            }
            // A missing MultiSelect counts as multiple selection; only an explicit false gives a
            // single object answer.
            if (question.MultiSelect != false)
            {
                mgobjQuestion.SetPropertyValue(Utilities.MA_Question_Type, "MV");
                var answer = GetOrCreateAnswer(mgcolAnswers, name, "", true, Utilities.MC_Multiple_VALUE);
                answer.SetPropertyValue(Utilities.MA_MetaAttribute_Type, "A");
                answer.SetPropertyValue(Utilities.MA_ValueDataType, "A");
                UpdateLegObject(answer, question.ObjectType, Utilities.MAE_Collection_Type);
            }
            else
            {
                mgobjQuestion.SetPropertyValue(Utilities.MA_Question_Type, "O");
                var answer = GetOrCreateAnswer(mgcolAnswers, name, "", true, Utilities.MC_UNIQUE_VALUE);
                answer.SetPropertyValue(Utilities.MA_MetaAttribute_Type, "H");
                answer.SetPropertyValue(Utilities.MA_MetaAttribute_Format, "O");
                UpdateLegObject(answer, question.ObjectType, Utilities.MAE_Referenced_MetaClass);
            }
        }

        /// <summary>
        /// Sets the file question to the database (mode attached file).
        /// </summary>
        /// <param name="mgobjQuestion">The mga object question.</param>
        /// <param name="question">The question that you sent in this request</param>
        /// <param name="mgcolAnswers">The answer collection in this question.</param>
        /// <param name="name">The short name of this question.</param>
        private void SetFileQuestion(INorvedexObject mgobjQuestion, Question question, INorvedexCollection mgcolAnswers, string name)
        {
            if (question.AllowMultiple == true)
            {
                mgobjQuestion.SetPropertyValue(Utilities.MA_Question_Type, "MV");
                var answer = GetOrCreateAnswer(mgcolAnswers, name, "", true, Utilities.MC_Multiple_VALUE);
                answer.SetPropertyValue(Utilities.MA_MetaAttribute_Type, "A");
                answer.SetPropertyValue(Utilities.MA_ValueDataType, "A");
                UpdateLegObject(answer, Utilities.MC_Business_Document, Utilities.MAE_Collection_Type);
            }
            else
            {
                mgobjQuestion.SetPropertyValue(Utilities.MA_Question_Type, "O");
                var answer = GetOrCreateAnswer(mgcolAnswers, name, "", true, Utilities.MC_UNIQUE_VALUE);
                answer.SetPropertyValue(Utilities.MA_MetaAttribute_Type, "H");
                answer.SetPropertyValue(Utilities.MA_MetaAttribute_Format, "O");
                UpdateLegObject(answer, Utilities.MC_Business_Document, Utilities.MAE_Referenced_MetaClass);
            }
        }

        /// <summary>
        /// Gets or creates the answer.
        /// </summary>
        /// <param name="mgcolAnswers">The mga collection containing the question's answers.</param>
        /// <param name="name">The short name of this object.</param>
        /// <param name="idAbs">The id concrete of this answer.</param>
        /// <param name="getFirst">The first answer.</param>
        /// <param name="MetaClassId">The associated metaclass.</param>
        /// <returns>Return the mga object corresbonding to the answer.</returns>
        private INorvedexObject GetOrCreateAnswer(INorvedexCollection mgcolAnswers, string name, string idAbs, bool getFirst, string MetaClassId = "~vcb3wscFF5KN[Unique Value]")
        {
            INorvedexObject mgobjAnswer;
            string _idAbs = !string.IsNullOrEmpty(idAbs) ? "~" + idAbs : "";
            if (mgcolAnswers.Count > 0)
            {
                if (getFirst)
                {
                    mgobjAnswer = mgcolAnswers.Item(1).GetPhysicalType();
                    if (Utilities.IsTypeOf(mgobjAnswer, MetaClassId))
                        return mgobjAnswer;
                    else
                    {
                        try
                        {
                            mgobjAnswer.Delete();
                        }
                        catch(Exception e)
                        {
                            MgobjRoot.PrintMessage(e.Message);
                        }
                    }
                }
                else if (_idAbs != "")
                {
                    var answerCol = mgcolAnswers.Item(_idAbs);
                    if (answerCol.Exists())
                    {
                        var answerObj = answerCol.GetPhysicalType();
                        ListAnswers.Add(answerObj.NorvedexUnnammedField());
                        return answerObj;

                    }
                }
            }

            mgobjAnswer = CreateObject(mgcolAnswers.Filter(MetaClassId), _idAbs);
            SetName(mgobjAnswer, name);
            ListAnswers.Add(mgobjAnswer.NorvedexUnnammedField());
            return mgobjAnswer;
        }

        /// <summary>
        /// Gets the or create the record for Answer Value (Mav).
        /// </summary>
        /// <param name="mgcolMavValues">The mga collection of Mav.</param>
        /// <param name="mgcolPropLitValues">The MGA collection of property literal</param>
        /// <param name="text">The text file.</param>
        /// <param name="idAbs">The choice idAbs.</param>
        /// <returns></returns>
        private INorvedexObject GetOrCreateMav(INorvedexCollection mgcolMavValues, INorvedexCollection mgcolPropLitValues, JToken text, string idAbs)
        {
            INorvedexObject mgobjMavValue;
            if (!string.IsNullOrEmpty(idAbs))
            {
                var newobj = mgcolMavValues.Item("~" + idAbs);
                if (newobj.Exists())
                {
                    ListMavValues.Add(newobj.NorvedexUnnammedField());
                    // Choice names may be up to 494 characters rather than 255.
                    SetName(newobj, text.ToString(), true);
                    return newobj;
                }
            }

            mgobjMavValue = mgcolMavValues.Create();
            mgcolPropLitValues.Add(mgobjMavValue);
            SetName(mgobjMavValue, text.ToString(), true);
            ListMavValues.Add(mgobjMavValue.NorvedexUnnammedField());
            return mgobjMavValue;
        }

        /// <summary>
        /// Browses the panel and insert this object in jalririo database.
        /// </summary>
        /// <param name="panel">The panel that regroup a list of questions.</param>
        /// <param name="mgobjQuestionGroup">The mga object of this panel.</param>
        private void BrowsePanel(Question panel, INorvedexObject mgobjQuestionGroup)
        {
            UpdatePanelProperties(panel, mgobjQuestionGroup);
            var elements = panel.Elements;
            if (elements != null)
            {
                // Child elements are ordered from 0 within the panel's own collection. They are
                // recorded in the shared ListQuestions, and cleanup of nested groups happens from
                // the top-level call.
                using (INorvedexCollection mgcolQuestionnaireGroupElement = mgobjQuestionGroup.GetCollection(Utilities.MAE_QuestionnaireGroupElement))
                {
                    int order = 0;
                    foreach (Question _question in elements)
                        BrowseQuestion(_question, mgcolQuestionnaireGroupElement, order++);
                }
            }
        }

        /// <summary>
        /// Updates the panel properties.
        /// </summary>
        /// <param name="panel">The panel that you regroup his properties.</param>
        /// <param name="mgobjQuestionGroup">The mga object concrete of this panel.</param>
        private void UpdatePanelProperties(Question panel, INorvedexObject mgobjQuestionGroup)
        {
            JToken title = panel.Title;
            string panelName = panel.Name;
            JToken description = panel.Description;
            // A missing Specific flag is stored as false.
            bool specific = panel.Specific == true;

            SetName(mgobjQuestionGroup, panelName);
            SetPropertyValue(mgobjQuestionGroup, Utilities.MA_TitleText, title);
            SetPropertyValue(mgobjQuestionGroup, Utilities.MA_Comment, description);
            mgobjQuestionGroup.SetPropertyValue(Utilities.MA_Is_Specific, specific);
            // Links are replaced only when the design names a target. An empty motivation or query
            // leaves the current link as it is.
            UpdateLegObject(mgobjQuestionGroup, panel.Motivation, Utilities.MAE_System_Questionning_Motive);
            UpdateLegObject(mgobjQuestionGroup, panel.Query, Utilities.MAE_Collecting_Query);
            UpdateElementSetting(mgobjQuestionGroup, panel.AdditionalData);
        }

        /// <summary>
        /// Browses the item of the question if it's a multiple text question.
        /// </summary>
        /// <param name="question">The multiple text question.</param>
        /// <param name="mgcolAnswers">The mga collection of answers.</param>
        private void BrowseItems(Question question, INorvedexCollection mgcolAnswers)
        {
            var items = question.Items;
            if (items != null)
            {
                int order = 1;
                foreach (MultipleTextItem item in items)
                {
                    string idAbs = item.IdAbs;
                    JToken title = item.Title;
                    string defaultValue = GetDefaultLanguageValue(title);
                    // The name is the first line of the default-language title. For example,
                    // "Age\nIn years" gives "Age". Without a title, the item's "name" entry is
                    // used, and the cast throws if that entry is missing.
                    string name = defaultValue != null ? defaultValue.ToString().Split('\n')[0] :  ((JValue)item.AdditionalData["name"]).Value.ToString();
                    InputType? inputType = item.InputType;
                    var mgobjAnswer = GetOrCreateAnswer(mgcolAnswers, name, idAbs, false);
                    // The full title then overwrites the short name set at creation, truncated to
                    // 255 characters.
                    SetName(mgobjAnswer, title != null ? title.ToString() : name);
                    SetPropertyValue(mgobjAnswer, Utilities.MA_TitleText, title);
                    if (item.IsRequired == true)
                        mgobjAnswer.SetPropertyValue(Utilities.MA_MandatoryElement, "Y");
                    else
                        mgobjAnswer.SetPropertyValue(Utilities.MA_MandatoryElement, "N");
                    mgobjAnswer.SetPropertyValue(Utilities.MA_Order, order++);
                    UpdateElementSetting(mgobjAnswer, item.AdditionalData);
                    // Number items store "Z", date items store "DT", and every other input type
                    // stores "X".
                    if (inputType == InputType.number)
                        mgobjAnswer.SetPropertyValue(Utilities.MA_ValueDataType, "Z");
                    else if (inputType == InputType.date)
                        mgobjAnswer.SetPropertyValue(Utilities.MA_ValueDataType, "DT");
                    else
                        mgobjAnswer.SetPropertyValue(Utilities.MA_ValueDataType, "X");
                }
                // Runs only when items were sent. A null Items list leaves every existing answer
                // in place.
                DeleteUnusedObjects(mgcolAnswers, ListAnswers);
            }
        }

        /// <summary>
        /// Browses the choice and creates a list of MAVs.
        /// </summary>
        /// <param name="question">The question has at least 2 Choices.</param>
        /// <param name="mgobjAnswer">The object of the answer.</param>
        private void BrowseChoices(Question question, INorvedexObject mgobjAnswer)
        {
            var choices = question.Choices;
            if (choices != null)
            {
                INorvedexCollection mgcolMavValues = mgobjAnswer.GetCollection(Utilities.MAE_PossibleAnswerValue);
                INorvedexCollection mgcolPropLitValues = mgobjAnswer.GetCollection(Utilities.MAE_Property_Literal_Value);
                // Reset per question. Possible values that are not sent again are deleted after
                // the loop.
                ListMavValues = new HashSet<string>();
                int order = 1;
                foreach (ItemValue itemValue in choices)
                {
                    string choideValue = itemValue.Value;
                    // Falls back to the raw value when the choice has no display text.
                    JToken text = itemValue.Text ?? choideValue;
                    string idAbs = itemValue.IdAbs;
                    double? answerValue = itemValue.AnswerValue;

                    var mgobjMavValue = GetOrCreateMav(mgcolMavValues, mgcolPropLitValues, text, idAbs);
                    using (mgobjMavValue)
                    {
                        mgobjMavValue.SetPropertyValue(Utilities.MA_Internal_Value, choideValue);
                        if (answerValue.HasValue)
                            mgobjMavValue.SetPropertyValue(Utilities.MA_Answer_Value, answerValue);
                        mgobjMavValue.SetPropertyValue(Utilities.MA_Order, order++);
                        INorvedexObject propLitValue = mgcolPropLitValues.Item(mgobjMavValue.NorvedexUnnammedField());
                        if (propLitValue.Exists())
                            propLitValue.SetPropertyValue(Utilities.MA_Order, order);
                        UpdateElementSetting(mgobjMavValue, itemValue.AdditionalData);
                    }
                }
                // As with items, a null Choices list deletes nothing.
                DeleteUnusedObjects(mgcolMavValues, ListMavValues);
            }
        }

        /// <summary>
        /// Sets the type of the question, associated to mga object in Jalririo.
        /// </summary>
        /// <param name="mgobjQuestion">The object of question</param>
        /// <param name="mgobjAnswer">The object of answer.</param>
        /// <param name="questionType">The type of the question.</param>
        /// <param name="answerType">The type of the answer.</param>
        private void SetTypeForQuestion(INorvedexObject mgobjQuestion, INorvedexObject mgobjAnswer, string questionType, string answerType)
        {
            mgobjQuestion.SetPropertyValue(Utilities.MA_Question_Type, questionType);
            mgobjAnswer.SetPropertyValue(Utilities.MA_ValueDataType, answerType);
        }

        /// <summary>
        /// Sets the type of the question if it's a single input answer.
        /// </summary>
        /// <param name="question">The question that can contain a type which can be of Date type or a number type.</param>
        /// <param name="mgobjQuestion">THe object of question</param>
        /// <param name="mgobjAnswer">The object of the answer.</param>
        private void SetTypeForSingleInputQuestion(Question question, INorvedexObject mgobjQuestion, INorvedexObject mgobjAnswer)
        {
            var inputType = question.InputType;
            string propertyNameQuestionType = Utilities.MA_Question_Type;
            string propertyNameAnswerType = Utilities.MA_ValueDataType;
            string propertyNameMetaAttributeType = Utilities.MA_MetaAttribute_Type;

            // Only date and number inputs get their own types. Any other or missing input type
            // falls through to text ("X").
            if (inputType != null)
                switch (inputType)
                {
                    case InputType.date:
                        mgobjAnswer.SetPropertyValue(propertyNameAnswerType, "DT");
                        mgobjQuestion.SetPropertyValue(propertyNameQuestionType, "DT");
                        return;
                    case InputType.number:
                        mgobjAnswer.SetPropertyValue(propertyNameAnswerType, "Z");
                        mgobjAnswer.SetPropertyValue(propertyNameMetaAttributeType, "F");
                        mgobjQuestion.SetPropertyValue(propertyNameQuestionType, "Z");
                        return;
                }
            mgobjAnswer.SetPropertyValue(propertyNameAnswerType, "X");
            mgobjQuestion.SetPropertyValue(propertyNameQuestionType, "X");
        }

        /// <summary>
        /// Updates the le ga link object in this database.
        /// </summary>
        /// <param name="parent">The mga parent object.</param>
        /// <param name="childId">The destination id in database.</param>
        /// <param name="linkId">The link id of the relationship in XIF.</param>
        private void UpdateLegObject(INorvedexObject parent, string childId, string linkId)
        {
            if (!String.IsNullOrEmpty(childId))
            {
                INorvedexObject motifCollection = parent.GetCollection(linkId).Item(1);
                if (motifCollection.Exists())
                    motifCollection.Remove();
                INorvedexObject motiveObject = MgobjRoot.GetObjectFromId(childId);
                if (motiveObject.Exists())
                    parent.GetCollection(linkId).Add(motiveObject);
            }
        }

        /// <summary>
        /// Updates the element setting to database.
        /// </summary>
        /// <param name="mgobjQuestion">The question that you managed.</param>
        /// <param name="additionalData">A dictionnary containing all element setting configuration related to the element.</param>
        private void UpdateElementSetting(INorvedexObject mgobjQuestion, IDictionary<string, JToken> additionalData)
        {
            if (additionalData != null)
            {
                var ElementSettings = JsonConvert.SerializeObject(additionalData,
                    Formatting.Indented,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                mgobjQuestion.SetPropertyValue(Utilities.MA_SurveyJSProperties, ElementSettings);
            }
            else
                mgobjQuestion.SetPropertyValue(Utilities.MA_SurveyJSProperties, "");
        }
        #endregion

        /// <summary>
        /// Deletes the unused objects and remove from the list questionnaire group element.
        /// </summary>
        /// <param name="mgcolObjects">The mga collection of objects.</param>
        /// <param name="intactObjects">The intact objects containing the ListQuestion object that safe.</param>
        private void DeleteUnusedObjects(INorvedexCollection mgcolObjects, HashSet<string> intactObjects)
        {
            var toolkit = MgobjRoot.CurrentEnvironment.Toolkit;
            var selection = MgobjRoot.GetSelection("");
            foreach (var mgobj in mgcolObjects)
            {
                var ownObject = mgobj.GetPhysicalType();
                if (!intactObjects.Contains(mgobj.NorvedexUnnammedField()) && IsMappedElements(ownObject, toolkit))
                    selection.Insert(mgobj);
                else if (toolkit.IsSameId(ownObject.ClassObject().NorvedexUnnammedField(), Utilities.MC_QUESTION_GROUP))
                {
                    DeleteUnusedObjects(ownObject.GetCollection(Utilities.MAE_QuestionnaireGroupElement), intactObjects);
                }
            }
            foreach (var mgobj in selection)
            {
                try
                {
                    mgobj.Delete();
                }
                catch(Exception e)
                {
                    MgobjRoot.PrintMessage(e.Message);
                }
                
            }
        }

        /// <summary>
        /// Checks it if mapped ou created by this service.
        /// </summary>
        /// <param name="mgobjConcreteObject">The mga concrete object.</param>
        /// <param name="toolkit">The toolkit which offers a lot of API to check the ID correctly.</param>
        /// <returns>Return true if mapped, otherwise return false.</returns>
        private bool IsMappedElements(INorvedexObject mgobjConcreteObject, INorvedexToolkit toolkit)
        {
            if (toolkit.IsSameId(mgobjConcreteObject.ClassObject().NorvedexUnnammedField(), Utilities.MC_QUESTION))
            {
                if (mgobjConcreteObject.GetPropertyValue(Utilities.MA_Question_Type) != "")
                    return true;
            }
            else if (toolkit.IsSameId(mgobjConcreteObject.ClassObject().NorvedexUnnammedField(), Utilities.MC_QUESTION_GROUP))
                return true;
            return false;
        }

        /// <summary>
        /// Formats the name for objects.
        /// </summary>
        /// <param name="name">The name that you intend to give a new valid name</param>
        /// <param name="isShortName">The object is formatted to shortname or a name?</param>
        /// <returns>Return the name formatted/</returns>
        private string FormatName(string name, bool isShortName)
        {
            // Si c'est un shortName
            if (isShortName)
                return name.Replace("\"", "'");
            return name;
        }

        /// <summary>
        /// Sets the name (in case of X) or the short name (in case of ASCII) for the object
        /// </summary>
        /// <param name="norvedexObject">The mga object.</param>
        /// <param name="value">The name that you intend to give.</param>
        /// <param name="isMav">If the object is Mav, it have a maximum length of 494 characters.</param>
        private void SetName(INorvedexObject norvedexObject, string value, bool isMav = false)
        {
            int maxLength = (!isMav) ? 255 : 494;
            string nameFormatter = value.Replace("\"", "'");
            nameFormatter = nameFormatter.Substring(0, Math.Min(nameFormatter.Length, maxLength));
            norvedexObject.SetPropertyValue(Utilities.MA_ShortName, nameFormatter);
        }
    }
}
