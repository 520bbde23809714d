/*
 * Converts a questionnaire template object into a survey JSON document and writes it, or an error
 * message, into a ResponseContent. Serialize resets the shared state (survey, page, ListQuestions)
 * and copies survey-level properties. It then walks the template's elements, turning questions
 * into survey questions and question groups into panels. Last, it rewrites the condition and
 * trigger expressions over every collected question. MappingInfo sets the mode: in matrix mode
 * every question becomes a column of one matrixdropdown question. In instance mode, display and
 * mandatory conditions are evaluated against MappingInfo.Node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping
{
	/// <summary>
	/// Not safe to share between concurrent calls: every method reads and writes the instance
	/// fields below, and Serialize resets only some of them.
	/// </summary>
	public class SerializeSurvey
	{
		/// <summary>
		/// Root of the template, used to resolve matrix row ids, compare ids and print messages.
		/// </summary>
		public INorvedexRoot MgobjRoot;
		public ResponseContent Content;
		/// <summary>
		/// Every question and panel created during one Serialize call; FormatExpressions uses it
		/// both as the set of elements to rewrite and as the source of names to substitute.
		/// </summary>
		public HashSet<Question> ListQuestions;
		public MappingInfo MappingInfo;
		/// <summary>
		/// The single page all top-level elements are added to, including elements from specific
		/// collecting queries.
		/// </summary>
		public Page page;
		public Survey survey;
		/// <summary>
		/// Set only by CreateMatrix, so it is meaningful only in matrix mode.
		/// </summary>
		public Question matrix;

		public void Serialize(INorvedexObject mgobjQuestionnaireTemplate, MappingInfo _mappingInfo, ResponseContent responseContent)
		{
			// Assigned before the try block so the catch can still write Message when any later
			// step throws.
			Content = responseContent;
			try
			{
				MgobjRoot = mgobjQuestionnaireTemplate.Root;
				MappingInfo = _mappingInfo;
				ListQuestions = new HashSet<Question>();

				survey = new Survey();
				page = survey.CreatePage();
				//survey triggers are stored as 
				// { "survey":{ "triggers" : [...] , ...} , ...}
				//to get the property, we will get it in the survey.AdditionalData directly
				UpdateSurveyProperties(mgobjQuestionnaireTemplate);
				// Runs before SerializeElements, whose UpdateQuestionProperties iterates
				// Utilities.mappingProperties.
				Utilities.InitializeMappingProperties(true);
				SerializeElements(mgobjQuestionnaireTemplate);
				// Must come after SerializeElements, because it can only rewrite references to
				// questions already in ListQuestions and needs survey.AdditionalData from
				// UpdateSurveyProperties.
				FormatExpressions();
			
				// Null properties are left out of the JSON rather than written as null.
				string data = JsonConvert.SerializeObject(survey,
						Formatting.None,
						new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

				Content.BuilderData = data;

				// On an exception IsOK is not set here, so the caller sees only Message filled in.
				Content.IsOK = true;
			}
			catch (Exception exc)
			{
				Content.Message = exc.Message;
			}
		}

		/// <summary>
		///  create triggers expression for matrix or instance of questionnaire template based on idabs or question name
		///	matrix
		///	 "expression": "{Row.q1}="Yes"",
		///	instance
		///  "expression": "{idabs}="Yes"",
		///  simple
		///  "expression": "{q1}="Yes"",
		/// </summary>
		private void FormatExpressions()
		{
			// Instance mode without a matrix is skipped entirely, so its expressions keep their
			// original references.
			if (MappingInfo.IsMatrix || !MappingInfo.IsInstance)
			{	
				//triggers global to survey
				if (survey.AdditionalData != null &&
					survey.AdditionalData.TryGetValue("triggers", out JToken triggerArray)) {
					// A triggers value that is not an array is left as it is.
					if (triggerArray is JArray triggers) {
						JArray newTrigger = new JArray();
						foreach (var trigger in triggers) {
							// In matrix mode each trigger is cloned once per row, so 3 triggers
							// and 2 rows give 6 triggers, and with no rows every trigger is
							// dropped.
							if (MappingInfo.IsMatrix)
							{
								foreach (var row in matrix.Rows) {
									// The cast only succeeds for JSON objects; any other trigger
									// element throws InvalidCastException, which Serialize
									// catches.
									IDictionary<string, JToken> data = (IDictionary<string, JToken>)trigger.DeepClone();
									foreach (Question question in ListQuestions) {
										// For example, with row value r1 and question q1 the
										// reference {q1} becomes {<matrix name>.r1.q1}; the row
										// value is the object id stored by CreateMatrix.
										string replaceExpression = matrix.Name + "." + row.Value + "." + question.Name;
										Utilities.ReplaceExpression(data, "expression", "{" + question.Name + "}", "{" + replaceExpression + "}");
										Utilities.ReplaceExpression(data, "runExpression", "{" + question.Name + "}", "{" + replaceExpression + "}");
										Utilities.ReplaceExpression(data, "setToName", question.Name, replaceExpression);
										Utilities.ReplaceExpression(data, "gotoName", question.Name, replaceExpression);
									}
									newTrigger.Add(data);
								}
							}
							else
							{
								// Not cloned, so the original trigger object is edited in place
								// and then re-added to the new array.
								IDictionary<string, JToken> data = (IDictionary<string, JToken>)trigger;
								foreach (Question question in ListQuestions) {
									string replaceExpression = question.Name;
									Utilities.ReplaceExpression(data, "expression", "{" + question.IdAbs + "}", "{" + replaceExpression + "}");
									Utilities.ReplaceExpression(data, "runExpression", "{" + question.IdAbs + "}", "{" + replaceExpression + "}");
									Utilities.ReplaceExpression(data, "setToName", question.IdAbs, replaceExpression);
									Utilities.ReplaceExpression(data, "gotoName", question.IdAbs, replaceExpression);
								}
								newTrigger.Add(data);
							}
						}
						survey.AdditionalData["triggers"] = newTrigger;
					}
				}
				//question visible, enable, required
				//the expression can contains idabs 
				foreach (Question question in ListQuestions) {
					// Panels created by UpdatePanelProperties may have no AdditionalData, hence
					// the null check.
					IDictionary<string, JToken> data = question.AdditionalData;
					if (data != null)
					{
						// Every question's expressions are checked against every question's
						// reference, so the work grows with the square of the question count.
						foreach (Question q in ListQuestions) {
							string newExpression;
							string oldExpression;

							// In matrix mode a reference {q1} becomes {row.q1}; otherwise a
							// reference by IdAbs becomes a reference by Name, which here is the
							// short name.
							if (MappingInfo.IsMatrix) {
								oldExpression = "{" + q.Name + "}";
								newExpression = "{row." + q.Name + "}";
							}
							else {
								oldExpression = "{" + q.IdAbs + "}";
								newExpression = "{" + q.Name + "}";
							}

							Utilities.ReplaceExpression(data, "visibleIf", oldExpression, newExpression);
							Utilities.ReplaceExpression(data, "enableIf", oldExpression, newExpression);
							Utilities.ReplaceExpression(data, "requiredIf", oldExpression, newExpression);
						}
					}
				}
			}
		}

		private void UpdateSurveyProperties(INorvedexObject mgobjQuestionnaireTemplate)
		{
			survey.IdAbs = mgobjQuestionnaireTemplate.GetPropertyValue(Utilities.MA_IdAbs);
			// In matrix mode the survey keeps no title.
			if (!MappingInfo.IsMatrix)
			{
				survey.Title = Utilities.GetPropertyValue(mgobjQuestionnaireTemplate, Utilities.MA_ShortName);
			}
			SetHeader();
			survey.Description = Utilities.GetPropertyValue(mgobjQuestionnaireTemplate, Utilities.MA_Comment);

			using (var presentationQuestCol = mgobjQuestionnaireTemplate.GetCollection (Utilities.MAE_Presentation)) {
				// Only the first presentation object is read; both values stay unset when it does
				// not exist.
				using (INorvedexObject presentationQuest = presentationQuestCol.Item (1)) {
					if (presentationQuest.Exists ()) {
						survey.CreationMode = presentationQuest.GetPropertyValue (Utilities.MA_Creation_Mode);
						// Any value other than exactly "Y" gives false.
						survey.TriggerTransitionAtClose = presentationQuest.GetPropertyValue (Utilities.MA_Trigger_Transition_At_Close) == "Y";
					}
				}
			}

			var extendedProperties = mgobjQuestionnaireTemplate.GetPropertyValue(Utilities.MA_SurveyJSProperties, "display");
			// When the extended properties are empty or are not valid JSON, AdditionalData keeps
			// its previous value; this dictionary is where FormatExpressions looks for the
			// triggers.
			var surveyAdditionalData = GetExtendedProperties(extendedProperties);
			if (surveyAdditionalData != null)
			{
				survey.AdditionalData = surveyAdditionalData;
			}
		}

		private void SetHeader()
		{
			// The header is produced only for an instance with an assessed object outside matrix
			// mode; otherwise QuestionnaireHeader is left untouched.
			if (MappingInfo.IsInstance && MappingInfo.AssessedObject != null && !MappingInfo.IsMatrix)
			{
				string strContext = "";
				using (var colContexts = MappingInfo.Node.GetCollection(Utilities.MAE_Contexts, -1, "order"))
				{
					string[] contexts = new string[colContexts.Count];
					int index = 0;
					foreach (var context in colContexts)
					{
						contexts[index++] = context.GetPropertyValue(Utilities.MA_ShortName);
					}
					// Short names are joined in the collection's order, so contexts A and B give
					// "A > B"; an empty collection gives an empty string.
					strContext = string.Join(" > ", contexts);
				}

				string strAssessedObj = MappingInfo.AssessedObject.GetPropertyValue(Utilities.MA_ShortName);
				// Built by string concatenation into a small JSON object with a title entry and a
				// context entry.
				Content.QuestionnaireHeader = "{ \"title\": { \"label\": \"Assessed object\", \"value\": \"" + strAssessedObj + "\"}, \"context\": { \"label\": \"Context\", \"value\": \"" + strContext + "\"} }";
			}
		}

		private void SerializeElements(INorvedexObject mgobjQuestionnaireTemplate, string sQueryId = null)
		{
			// Elements are added to the page unless matrix mode makes the matrix their parent.
			var source = (object)page;
			if (MappingInfo.IsMatrix)
			{
				// In matrix mode a recursive call cannot happen, because SerializeQuestionGroup
				// only recurses when its source is a Page, so one matrix is created per Serialize.
				source = CreateMatrix();
			}

			// With no query id the template's group elements are read sorted by order; a query id
			// from a specific group reads that query's results sorted by short name instead.
			var query = sQueryId ?? Utilities.MAE_QuestionnaireGroupElement;
			var sort = sQueryId != null ? Utilities.MA_ShortName : Utilities.MA_Order;
			using (var colQuestionnaireGroupElement = mgobjQuestionnaireTemplate.GetCollection(query,1,sort))
			{
				foreach (var mgobjGroupElement in colQuestionnaireGroupElement)
				{
					// Each element is resolved to its physical type, and both objects are disposed
					// after use; elements that are neither questions nor question groups are
					// ignored.
					var physObject = mgobjGroupElement.GetPhysicalType();
					using (mgobjGroupElement)
					using (physObject)
					{
						if (Utilities.IsTypeOf(physObject, Utilities.MC_QUESTION))
						{
							SerializeQuestion(physObject,source);
						}
						else if (Utilities.IsTypeOf(physObject, Utilities.MC_QUESTION_GROUP))
						{
							SerializeQuestionGroup(physObject, source);
						}
					}
				}
			}
		}

		private object CreateMatrix()
		{
			// Created with empty column and row lists so questions and rows can be appended
			// directly.
			matrix = new Question()
			{
				Type = QuestionType.matrixdropdown,
				Columns = new List<Question>(),
				Rows = new List<ItemValue>()
			};
			object source = matrix;
			// The matrix is added to the page before any columns exist; columns are appended later
			// by CreateSurveyJsQuestion.
			page.Elements.Add(matrix);
			matrix.Name = Utilities.MATRIX_NAME;
			matrix.AdditionalData = new Dictionary<string, JToken>()
			{
				{ "hideNumber", true},
				{ "titleLocation", "hidden"},
				{ "columnColCount", 1},
				{ "columnMinWidth", "220px"},
				{ "rowTitleWidth", "220px"},
				{ "horizontalScroll", false}
			};
			foreach (JToken row in MappingInfo.Rows)
			{
				// Row ids that do not resolve to an existing object are skipped, so the row count
				// can be lower than MappingInfo.Rows.
				INorvedexObject mgobjMatrixRow = MgobjRoot.GetObjectFromId(row.ToString());
				if (mgobjMatrixRow.Exists())
				{
					ItemValue itemValue = new ItemValue()
					{
						Text = mgobjMatrixRow.GetPropertyValue(Utilities.MA_ShortName),
						Value = row.ToString()
					};
					matrix.Rows.Add(itemValue);
				}
			}

			return source;
		}

		private void SerializeQuestion(INorvedexObject mgobjQuestion, object parent)
		{
			var sQuestionType = mgobjQuestion.GetPropertyValue(Utilities.MA_Question_Type);
			// Questions with an empty type produce nothing.
			if (sQuestionType != "")
			{
				var mgobjAnswerCol = mgobjQuestion.GetCollection(Utilities.MAE_Answer, 1, Utilities.MA_Order);
				if (sQuestionType == "MT")
				{
					// Only the question's own display condition is checked here, because each
					// answer is filtered separately in SerializeMultipleTextAnswer.
					if (IsDisplayQuestion(mgobjQuestion, null))
					{
						var q = CreateSurveyJsQuestion(mgobjQuestion, parent, sQuestionType, null);
						var mgobjUniqueCol = mgobjAnswerCol.Filter(Utilities.MC_UNIQUE_VALUE);
						SerializeMultipleTextAnswer(q, mgobjUniqueCol);
					}
				}
				else if (sQuestionType == "MV")
				{
					var mgobjMultipleCol = mgobjAnswerCol.Filter(Utilities.MC_Multiple_VALUE);
					// Only the first multiple-value answer is used; when there is none, the
					// question is skipped without a message.
					var mgobjAnswer = mgobjMultipleCol.Item(1);
					if (mgobjAnswer.Exists() && IsDisplayQuestion(mgobjQuestion, mgobjAnswer))
					{
						// A question whose answer has no collection type is reported through
						// PrintMessage and not created.
						var collectionType = mgobjAnswer.GetCollection(Utilities.MAE_Collection_Type).Item(1);
						if (collectionType.Exists())
						{
							var q = CreateSurveyJsQuestion(mgobjQuestion, parent, sQuestionType, mgobjAnswer);
							SerializeCollectionAnswer(q, collectionType);
						}
						else
						{
							MgobjRoot.PrintMessage("Missing object type for the question " + mgobjQuestion.NorvedexField());
						}
					}
				}
				else if (sQuestionType == "O")
				{
					// Only the first unique-value answer is used, and the question needs a
					// referenced metaclass to be created.
					var mgobjMultipleCol = mgobjAnswerCol.Filter(Utilities.MC_UNIQUE_VALUE); 
					var mgobjAnswer = mgobjMultipleCol.Item(1);
					if (mgobjAnswer.Exists() && IsDisplayQuestion(mgobjQuestion, mgobjAnswer))
					{
						var metaClass = mgobjAnswer.GetCollection(Utilities.MAE_Referenced_MetaClass).Item(1);
						if (metaClass.Exists())
						{
							var q = CreateSurveyJsQuestion(mgobjQuestion, parent, sQuestionType, mgobjAnswer);
							SerializeObjectAnswer(q, metaClass);
						}
						else
						{
							MgobjRoot.PrintMessage("Missing object type for the question " + mgobjQuestion.NorvedexField());
						}
					}
				}
				else
				{
					// All other types read the first unique-value answer and take their choices
					// from its possible values.
					var mgobjUniqueCol = mgobjAnswerCol.Filter(Utilities.MC_UNIQUE_VALUE);
					var mgobjAnswer = mgobjUniqueCol.Item(1);
					if (mgobjAnswer.Exists() && IsDisplayQuestion(mgobjQuestion, mgobjAnswer))
					{
						var q = CreateSurveyJsQuestion(mgobjQuestion, parent, sQuestionType, mgobjAnswer);
						SerializeUniqueAnswer(q, mgobjAnswer);
					}
				}
			}
		}

		private Question CreateSurveyJsQuestion(INorvedexObject mgobjQuestion, object parent, string sQuestionType, INorvedexObject mgobjAnswer)
		{
			Question newQuestion;
			// Matrix questions are plain columns; otherwise the parent decides, a Page for
			// top-level questions and a panel Question for grouped ones.
			if (MappingInfo.IsMatrix)
			{
				newQuestion = new Question();
				((Question)parent).Columns.Add(newQuestion);
			}
			else
			{
				newQuestion = parent is Page ? ((Page)parent).CreateElement() : ((Question)parent).CreateElement();
			}

			// Added before its properties are filled in.
			ListQuestions.Add(newQuestion);
			
			if(mgobjAnswer != null) {
				newQuestion.AnswerId = mgobjAnswer.NorvedexUnnammedField();
			}

			UpdateQuestionProperties(newQuestion, mgobjQuestion, sQuestionType, mgobjAnswer);
			return newQuestion;
		}

		private void UpdateQuestionProperties(Question question, INorvedexObject mgobjQuestion, string sQuestionType, INorvedexObject mgobjAnswer)
		{
			question.IdAbs = mgobjQuestion.GetPropertyValue(Utilities.MA_IdAbs);
			var shortName = mgobjQuestion.GetPropertyValue(Utilities.MA_ShortName);
			var sTitle = mgobjQuestion.GetPropertyValue(Utilities.MA_TitleText, "display");
			// Instance mode names questions by IdAbs, template mode by short name;
			// FormatExpressions relies on this split when it rewrites references.
			if (MappingInfo.IsInstance)
			{
				question.Name = question.IdAbs;
			}
			else
			{
				question.Name = shortName;
			}
			
			if (!string.IsNullOrEmpty(sTitle))
			{
				question.Title = sTitle;
			}
			else if(MappingInfo.IsInstance)
			{
				question.Title = shortName;
			}
			
			// Called before the mapping loop, so a mapped attribute can still overwrite what it
			// set.
			UpdateQuestionType(question, sQuestionType);
			// Each mapping pairs an attribute key with a Question property name; only non-empty
			// attribute values are converted by GetValueByFormat and assigned by reflection.
			foreach (var mapping in Utilities.mappingProperties)
			{
				dynamic pValue = mgobjQuestion.GetPropertyValue(mapping.Key);
				if (!string.IsNullOrEmpty(pValue))
				{
					var prop = typeof(Question).GetProperty(mapping.Value);
					pValue = Utilities.GetValueByFormat(mgobjQuestion, mapping.Key, prop);
					prop.SetValue(question, pValue);
				}
			}
			// A question already marked required stays required; otherwise it becomes required
			// when the mandatory condition of the question, or of its answer, holds.
			if (question.IsRequired == false && MappingInfo.IsInstance && MappingInfo.Node != null)
			{
				question.IsRequired = IsMandatoryConditionValid(mgobjQuestion) || (mgobjAnswer != null && IsMandatoryConditionValid(mgobjAnswer));
			}

			// Question AdditionalData is never null after this, unlike panels.
			var additionalData = GetExtendedProperties(question.ExtendedProperties);
			if (additionalData != null)
			{
				question.AdditionalData = additionalData;
			}
			else
			{
				question.AdditionalData = new Dictionary<string,JToken>();
			}

			if (MappingInfo.IsMatrix)
			{
				// Add throws if the extended properties already contain a width key, and Serialize
				// then reports that exception.
				question.AdditionalData.Add("width", "300px");
			}
		}

		/// <summary>
		/// Returns null for empty input and for text that fails to parse, printing the parser
		/// message in the second case, so callers keep their current value.
		/// </summary>
		private IDictionary<string, JToken> GetExtendedProperties(string extendedProperties)
		{
			if (!string.IsNullOrEmpty(extendedProperties))
			{
				try { 
					return JsonConvert.DeserializeObject<IDictionary<string, JToken>>(extendedProperties);
				}
				catch (Exception exc)
				{
					MgobjRoot.PrintMessage(exc.Message);
				}
			}
			return null;
		}

		private void UpdateQuestionType(Question question, string sQuestionType)
		{
			// Unknown codes leave the type unchanged; several codes share a type, for example "Z"
			// and "DT" both give text and differ only by input type.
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
					question.InputType = InputType.number;
					break;
				case "DT":
					SetType(question, QuestionType.text);
					question.InputType = InputType.date;
					break;
				case "O":
				case "MV":
					SetType(question, QuestionType.@object);
					break;
			}
			// Called for every code, including unknown ones.
			question.InitializeCollectionProperties();
		}

		private void SerializeObjectAnswer(Question question, INorvedexObject objectType)
		{
			// A business document reference becomes a single-file upload; any other type becomes a
			// single-select object question keyed by the type's IdAbs.
			if (Utilities.IsSameId(MgobjRoot, objectType.NorvedexUnnammedField(), Utilities.MC_Business_Document))
			{
				SetType(question, QuestionType.file);
				question.StoreDataAsText = false;
				question.AllowImagesPreview = false;
				question.ShowPreview = false;
				question.AllowMultiple = false;
				question.MaxSize = 0;//unlimited
			}
			else
			{
				question.ObjectType = objectType.GetPropertyValue(Utilities.MA_IdAbs);
				question.MultiSelect = false;
			}
		}

		private void SerializeCollectionAnswer(Question question, INorvedexObject objectType)
		{
			// Same split as SerializeObjectAnswer, but allowing several files or several selected
			// objects.
			if (Utilities.IsSameId(MgobjRoot, objectType.NorvedexField(), Utilities.MC_Business_Document))
			{
				SetType(question, QuestionType.file);
				question.StoreDataAsText = false;
				question.AllowImagesPreview = false;
				question.NeedConfirmRemoveFile = false;
				question.ShowPreview = false;
				question.AllowMultiple = true;
				question.MaxSize = 0;//unlimited
			}
			else
			{
				question.ObjectType = objectType.GetPropertyValue(Utilities.MA_IdAbs);
				question.MultiSelect = true;
			}
		}

		private void SerializeMultipleTextAnswer(Question question, INorvedexCollection mgcolUniqueAnswers)
		{
			foreach (INorvedexObject mgobjAnswer in mgcolUniqueAnswers)
			{
				// In template mode every answer becomes an item; in instance mode only answers
				// whose display condition holds.
				if(!MappingInfo.IsInstance || IsDisplayConditionValid(mgobjAnswer))
				{
					CreateMultipleText(mgobjAnswer, question);
				}
			}
		}

		private void SerializeUniqueAnswer(Question question, INorvedexObject mgobjAnswer)
		{
			using (var mgobjPossibleAnswerValueCol = mgobjAnswer.GetCollection(Utilities.MAE_PossibleAnswerValue, 1, Utilities.MA_Order))
			{
				// Checkbox questions get no default value; GetType reads CellType in matrix mode.
				if (GetType(question) != QuestionType.checkbox)
				{
					var defaultValue = mgobjAnswer.GetPropertyValue(Utilities.MA_Default_Value);
					if (GetType(question) == QuestionType.boolean)
					{
						// Boolean questions always get a default: "1" gives "true", anything else,
						// empty included, gives "false".
						if (defaultValue == "1")
						{
							question.DefaultValue = "true";
						}
						else
						{
							question.DefaultValue = "false";
						}

					}
					else if (defaultValue != "")
					{
						question.DefaultValue = defaultValue;
					}
				}

				// One choice per possible answer value, in order, each disposed after use.
				foreach (var mgobjMav in mgobjPossibleAnswerValueCol)
				{
					using (mgobjMav)
					{
						CreateChoice(question, mgobjMav);
					}
				}
			}
		}

		private void CreateMultipleText(INorvedexObject mgobjAnswer, Question question)
		{
			MultipleTextItem item = question.CreateItem();
			item.Title = Utilities.GetPropertyValue(mgobjAnswer, Utilities.MA_ShortName);
			item.IdAbs = mgobjAnswer.GetPropertyValue(Utilities.MA_IdAbs);
			var valueDataType = mgobjAnswer.GetPropertyValue(Utilities.MA_ValueDataType);
			// Data types other than "Z" and "DT" keep the item's default input type.
			if (valueDataType == "Z")
			{
				item.InputType = InputType.number;
			} 
			else if (valueDataType == "DT")
			{
				item.InputType = InputType.date;
			}

			SetRequiredProperty(mgobjAnswer, item);
			
			var extendedProperties = mgobjAnswer.GetPropertyValue(Utilities.MA_SurveyJSProperties, "display");
			var itemAdditionalData = GetExtendedProperties(extendedProperties);
			if (itemAdditionalData != null)
			{
				item.AdditionalData = itemAdditionalData;
			}
		}

		private void SetRequiredProperty(INorvedexObject mgobjAnswer, MultipleTextItem item)
		{
			// An explicit "Y" wins and skips the condition test.
			if (mgobjAnswer.GetPropertyValue(Utilities.MA_MandatoryElement) == "Y")
			{
				item.IsRequired = true;
				return;
			}

			// Outside instance mode with a node, IsRequired keeps whatever CreateItem gave it.
			if (MappingInfo.IsInstance && MappingInfo.Node != null)
			{
				item.IsRequired = IsMandatoryConditionValid(mgobjAnswer);
			}
		}

		private void CreateChoice(Question question, INorvedexObject mgobjMav)
		{
			// The internal value is what is stored as the answer; the short name is what is shown.
			ItemValue item = new ItemValue()
			{
				Value = mgobjMav.GetPropertyValue(Utilities.MA_Internal_Value),
				Text = Utilities.GetPropertyValue(mgobjMav, Utilities.MA_ShortName),
				IdAbs = mgobjMav.GetPropertyValue(Utilities.MA_IdAbs)
			};

			if (mgobjMav.GetPropertyValue(Utilities.MA_Answer_Value) != "")
			{
				double dValue;
				var internalValueOfRiskCatAnswerValue = mgobjMav.GetPropertyValue(Utilities.MA_Answer_Value, "internal");
				double.TryParse(internalValueOfRiskCatAnswerValue, out dValue);
			}
			
			var extendedProperties = mgobjMav.GetPropertyValue(Utilities.MA_SurveyJSProperties, "display");
			var itemAdditionalData = GetExtendedProperties(extendedProperties);
			if (itemAdditionalData != null)
			{
				item.AdditionalData = itemAdditionalData;
			}

			// Added through the question, so it lands in whichever collection the question's type
			// uses.
			question.CreateChoice(item);
		}

		private void SerializeQuestionGroup(INorvedexObject mgobjQuestionGroup, object source)
		{
			// Stays false unless a panel is created, so groups inside a matrix never trigger the
			// specific collecting below.
			bool isSpecificValue = false;
			if (IsDisplayQuestionGroup(mgobjQuestionGroup)) {

				var target = source;
				// Shadows the page field; when the source is the matrix, no panel is created and
				// the group's questions go straight into the matrix as columns.
				Page page = source as Page;
				if (page != null) {
					target = page.CreateElement();
					Question question = (Question)target;
					// Panels join ListQuestions, so their names and conditions also take part in
					// FormatExpressions.
					ListQuestions.Add (question);
					UpdatePanelProperties (mgobjQuestionGroup, question, out isSpecificValue);
				}

				using (var colQuestion = mgobjQuestionGroup.GetCollection(Utilities.MAE_Question, 1, Utilities.MA_Order)) {
					foreach (var mgobjQuestion in colQuestion) {
						using (mgobjQuestion) {
							SerializeQuestion (mgobjQuestion, target);
						}
					}
				}

				// The flag means only that the specific attribute parsed as a boolean, so a group
				// whose value is false also gets here.
				if (isSpecificValue && MappingInfo.IsInstance && MappingInfo.Node != null)
				{
					var questionnaireTemplateSpecificCollecting = mgobjQuestionGroup.GetCollection(Utilities.MAE_Collecting_Query).Item(1);
					if (questionnaireTemplateSpecificCollecting.Exists()) {
						// The query's results are read from the node and added to the survey page,
						// not to the panel, because SerializeElements uses the page field.
						SerializeElements (MappingInfo.Node, questionnaireTemplateSpecificCollecting.NorvedexUnnammedField ());
					} else if (MappingInfo.AssessedObject != null) {
						// Without a collecting query, elements come from the assessed object's
						// questionnaire template that shares this group's motive.
						var actualQuestionnaireTemplate = GetActualQuestionnaireTemplate (mgobjQuestionGroup);
						if(actualQuestionnaireTemplate != null)
						{
							SerializeElements (actualQuestionnaireTemplate);
						}						
					}
				}


			}
		}

		/// <summary>
		/// get the questionnaire template motivated by OtherQuestionnaire 
		/// </summary>
		/// <param name="mgobjQuestTemplate">Questionnaire template of otherQuestionnaire</param>
		/// <returns></returns>
		private INorvedexObject GetActualQuestionnaireTemplate(INorvedexObject mgobjQuestTemplate) {
			// Only the first motive on each side is compared; the first matching template is
			// returned, and null when the group has no motive or nothing matches.
			var keyMotivation = mgobjQuestTemplate.GetCollection (Utilities.MAE_System_Questionning_Motive).Item(1);
			if (keyMotivation.Exists ()) {
				var actualQuestionnaires = MappingInfo.AssessedObject.GetCollection (Utilities.MAE_QuestionnaireGroup_From_AssessedObjet).Filter(Utilities.MC_QUESTIONNAIRE_TEMPLATE);
				foreach (var actualQuestionnaire in actualQuestionnaires) {
					var actualKeyMotivation = actualQuestionnaire.GetCollection (Utilities.MAE_System_Questionning_Motive).Item (1);
					if (Utilities.IsSameId (mgobjQuestTemplate.Root, keyMotivation.NorvedexUnnammedField (), actualKeyMotivation.NorvedexUnnammedField ())) {
						return actualQuestionnaire;
					}
				}
			}
			return null;
		}

		private void UpdatePanelProperties(INorvedexObject mgobjQuestionGroup, Question panel, out bool isSpecific)
		{
			panel.Type = QuestionType.panel;
			panel.IdAbs = mgobjQuestionGroup.GetPropertyValue(Utilities.MA_IdAbs);
			panel.Name = mgobjQuestionGroup.GetPropertyValue(Utilities.MA_ShortName);
			panel.Title = Utilities.GetPropertyValue(mgobjQuestionGroup, Utilities.MA_TitleText);
			panel.Description = Utilities.GetPropertyValue(mgobjQuestionGroup, Utilities.MA_Comment);

			bool isSpecificValue;
			// isSpecific reports whether the attribute parsed, not its value: "False" sets
			// Specific to false and isSpecific to true, while an empty value sets neither.
			if (bool.TryParse(mgobjQuestionGroup.GetPropertyValue(Utilities.MA_Is_Specific, "internal"), out isSpecificValue))
			{
				panel.Specific = isSpecificValue;
				isSpecific = true;
			}
			else
			{
				isSpecific = false;
			}

			var actualSystemQuestionningMotive = mgobjQuestionGroup.GetCollection(Utilities.MAE_System_Questionning_Motive).Item (1);
			if (actualSystemQuestionningMotive.Exists ()) {
				panel.Motivation = actualSystemQuestionningMotive.GetPropertyValue(Utilities.MA_IdAbs);
			}

			var mgobjActualSpecificCollecting = mgobjQuestionGroup.GetCollection(Utilities.MAE_Collecting_Query).Item (1);
			if (mgobjActualSpecificCollecting.Exists ()) {
				panel.Query = mgobjActualSpecificCollecting.GetPropertyValue(Utilities.MA_IdAbs);
			}

			// Unlike the other extended properties, this one is read in the "ASCII" format; when
			// empty or invalid, AdditionalData stays null.
			var extendedProperties = mgobjQuestionGroup.GetPropertyValue(Utilities.MA_SurveyJSProperties, "ASCII");
			var additionalData = GetExtendedProperties(extendedProperties);
			if (additionalData != null)
			{
				panel.AdditionalData = additionalData;
			}
			panel.InitializeCollectionProperties();
		}

		private bool IsDisplayQuestion(INorvedexObject mgobjQuestion, INorvedexObject mgobjAnswer)
		{
			// Because && binds tighter than ||, the answer is tested only when one is given.
			if (!IsDisplayConditionValid(mgobjQuestion) ||
				mgobjAnswer != null && !IsDisplayConditionValid(mgobjAnswer))
			{
				return false;
			}
			// In delegation a displayable question is still hidden unless delegation is allowed
			// with "Y".
			return !MappingInfo.InDelegation || mgobjQuestion.GetPropertyValue(Utilities.MA_DelegationAllowed) == "Y";
		}

		private bool IsDisplayQuestionGroup(INorvedexObject mgobjQuestionGroup)
		{
			return IsDisplayConditionValid(mgobjQuestionGroup);
		}
		/// <summary>
		/// Outside instance mode with a node, or when no exclude condition exists, the element is
		/// always displayed; otherwise the first condition's test result decides.
		/// </summary>
		private bool IsDisplayConditionValid(INorvedexObject megaobject)
		{
			if (MappingInfo.IsInstance && MappingInfo.Node != null)
			{
				INorvedexObject excludeCondition = megaobject.GetCollection(Utilities.MAE_Exclude_Condition).Item(1);
				if (excludeCondition.Exists())
				{
					return (bool)MappingInfo.Node.CallFunctionValue("~oWbUFn7B2PI0[ApplyTest]", excludeCondition.NorvedexUnnammedField());
				}
			}
			return true;
		}
		/// <summary>
		/// Same pattern as IsDisplayConditionValid, but defaults to false, so a missing condition
		/// never makes an element required.
		/// </summary>
		private bool IsMandatoryConditionValid(INorvedexObject megaobject)
		{
			if (MappingInfo.IsInstance && MappingInfo.Node != null)
			{
				INorvedexObject excludeCondition = megaobject.GetCollection(Utilities.MAE_Pre_MandatoryCondition).Item(1);
				if (excludeCondition.Exists())
				{
					return (bool)MappingInfo.Node.CallFunctionValue("~oWbUFn7B2PI0[ApplyTest]", excludeCondition.NorvedexUnnammedField());
				}
			}
			return false;
		}

		/// <summary>
		/// Matrix columns keep their type in CellType; GetType and SetType let the other methods
		/// ignore that difference.
		/// </summary>
		private QuestionType? GetType(Question question)
		{
			if(MappingInfo.IsMatrix)
			{
				return question.CellType;
			}
			return question.Type;
		}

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
	}
}
