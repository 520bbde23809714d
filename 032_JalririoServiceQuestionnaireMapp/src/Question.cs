/*
 * Maps one Survey.JS element, whether a question, a panel or a matrix column, to and from JSON.
 * Nested Elements, Columns, Choices, Rows and Items form the survey tree. The Jalririo-prefixed
 * properties translate the nullable booleans to the platform's "Y"/"N" strings and are never
 * serialized. InitializeCollectionProperties must run before CreateItem or CreateElement, because
 * those add to lists it creates.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// Wrap a Survey.JS element
    /// </summary>
    public class Question
    {
        /// <summary>
        /// Question title
        /// </summary>
        [JsonProperty("title")]
        [VarChar]
        public JToken Title { get; set; }

        /// <summary>
        /// Question name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("graphQlKey")]
        public string GraphQlKey { get; set; }

        [JsonProperty("description")]
        [VarChar]
        public JToken Description { get; set; }

        [JsonProperty("idAbs")]
        public string IdAbs { get; set; }
        
        [JsonProperty("valueName")]
        public string ValueName { get; set; }

        [JsonProperty("objectType")]
        public string ObjectType { get; set; }

        [JsonProperty("multiSelect")]
        public bool? MultiSelect { get; set; }

        [JsonProperty("motivation")]
        public string Motivation { get; set; }

        [JsonProperty("query")]
        public string Query { get; set; }

        /// <summary>
        /// Enum member names are the exact strings read and written, so they have to match
        /// Survey.JS type names.
        /// </summary>
        [JsonProperty("type"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public QuestionType? Type { get; set; }

        [JsonProperty("cellType"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public QuestionType? CellType { get; set; }

        [JsonProperty("inputType"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public InputType? InputType { get; set; }

        [JsonProperty("isRequired")]
        public bool? IsRequired { get; set; }

        /// <summary>
        /// Null and false both read as "N". Setting anything other than exactly "Y", including "y"
        /// or null, stores false and never null.
        /// </summary>
        [JsonIgnore]
        public string JalririoIsRequired { 
            get
            {
                return (this.IsRequired == true) ? "Y" : "N";
            }

            set
            {
                this.IsRequired = (value == "Y") ? true : false;                
            }
        }

        [JsonProperty("allowDelegation")]
        public bool? AllowDelegation { get; set; }

        /// <summary>
        /// Unlike JalririoIsRequired, a null AllowDelegation reads as "Y"; only an explicit false
        /// gives "N".
        /// </summary>
        [JsonIgnore]
        public string JalririoAllowDelegation { 
            get
            {
                return (this.AllowDelegation == false) ? "N" : "Y";
            }

            set
            {
                this.AllowDelegation = (value == "Y") ? true : false;                
            }
        }

        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Not part of the JSON; these are set and read only in C#.
        /// </summary>
        [JsonIgnore]
        public string ExtendedProperties { get; set; }

        [JsonIgnore]
        public string AnswerId { get; set; }

        [JsonProperty("specific")]
        public bool? Specific { get; set; }

        [JsonProperty("allowMultiple")]
        public bool? AllowMultiple { get; set; }

        [JsonProperty("needConfirmRemoveFile")]
        public bool? NeedConfirmRemoveFile { get; set; }

        [JsonProperty("allowImagesPreview")]
        public bool? AllowImagesPreview { get; set; }

        [JsonProperty("storeDataAsText")]
        public bool? StoreDataAsText { get; set; }

        [JsonProperty("maxSize")]
        public int? MaxSize { get; set; }

        [JsonProperty("showPreview")]
        public bool? ShowPreview { get; set; }

        [JsonProperty("choices")]
        public IList<ItemValue> Choices { get; set; }

        [JsonProperty("elements")]
        public IList<Question> Elements { get; set; }

        [JsonProperty("items")]
        public IList<MultipleTextItem> Items { get; set; }

        [JsonProperty("columns")]
        public IList<Question> Columns { get; set; }

        [JsonProperty("rows")]
        public IList<ItemValue> Rows { get; set; }

        /// <summary>
        /// Collects every JSON property not mapped above, so builder settings this class does not
        /// model are written back unchanged.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        /// <summary>
        /// Initialize default collection properties depending of questionType
        /// </summary>
        public void InitializeCollectionProperties()
        {
            // Type wins over CellType, so a matrix column that carries only a cellType of dropdown
            // still gets a Choices list. Any other type, or neither being set, creates no
            // collection.
            QuestionType? questionType = (Type != null) ? Type : CellType;

            if (questionType == QuestionType.panel)
            {
                Elements = new List<Question>();
            }
            else if (questionType == QuestionType.checkbox || questionType == QuestionType.dropdown || questionType == QuestionType.radiogroup)
            {
                Choices = new List<ItemValue>();
            }
            else if (questionType == QuestionType.multipletext)
            {
                Items = new List<MultipleTextItem>();
            }
        }

        /// <summary>
        /// Create multiple text item in question
        /// </summary>
        public MultipleTextItem CreateItem()
        {
            // Items is null unless InitializeCollectionProperties saw multipletext or
            // deserialization filled it, so calling this first throws.
            var item = new MultipleTextItem();
            this.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Create element in panel or matix
        /// </summary>
        public Question CreateElement()
        {
            // Elements exists only for the panel type after InitializeCollectionProperties, or
            // when JSON supplied it.
            var question = new Question();
            this.Elements.Add(question);
            return question;
        }

        /// <summary>
        /// Create a choice in question
        /// </summary>
        public void CreateChoice(ItemValue item)
        {
            // Unlike CreateItem and CreateElement, this is a silent no-op when the list is
            // missing.
            if (this.Choices != null)
            {
                this.Choices.Add(item);
            }
        }
    }
}
