/*
 * Describes one questionnaire element as JSON. Newtonsoft maps the named keys onto the properties,
 * keeps unknown keys in AdditionalData, and nests further Question objects through Elements and
 * Columns. The Y/N string properties translate the nullable flags for use outside JSON.
 * InitializeCollectionProperties must run before CreateItem or CreateElement, because those
 * methods add to lists that it creates according to the question type.
 */
using System;
using System.Collections.Generic;
using Jalririo.Service.Questionnaire.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class Question
    {
        /// <summary>
        /// JToken accepts any JSON value here, so a title may be a plain string or a structured
        /// object, and it is written back unchanged.
        /// </summary>
        [VarChar]
        [JsonProperty("title")]
        public JToken Title { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("graphQlKey")]
        public string GraphQlKey { get; set; }

        [VarChar]
        [JsonProperty("description")]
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

        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public QuestionType? Type { get; set; }


        [JsonProperty("cellType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public QuestionType? CellType { get; set; }

        [JsonProperty("inputType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public InputType? InputType { get; set; }

        [JsonProperty("isRequired")]
        public bool? IsRequired
        {
            get;
            set;
        }
        
        [JsonIgnore]
        public string JalririoIsRequired
        {
            // Null counts as not required: IsRequired null or false gives "N", and only true gives
            // "Y".
            get =>IsRequired != true ? "N" : "Y";
            set
            {
                // Only the exact string "Y" sets true; "y", null or anything else sets false, so a
                // null IsRequired that is read and written back becomes false.
                if (value == "Y")
                {
                    IsRequired = true;
                }
                else
                {
                    IsRequired = false;
                }
            }
        }

        [JsonProperty("allowDelegation")]
        public bool? AllowDelegation { get; set; }

        [JsonIgnore]
        public string JalririoAllowDelegation
        {
            // Unlike IsRequired, null here counts as allowed: only an explicit false gives "N".
            get => AllowDelegation != false ? "Y" : "N";
            set
            {
                if (value == "Y")
                {
                    AllowDelegation = true;
                }
                else
                {
                    AllowDelegation = false;
                }
            }
        }

        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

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
        /// JSON keys that match no property land here on deserialization and are written back on
        /// serialization, so unknown fields survive a round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalData { get; set; }

        public void InitializeCollectionProperties()
        {
            // Type wins over CellType; for example, Type null and CellType checkbox yields a new
            // Choices list. Any list created here replaces one already present, while other types,
            // and Columns and Rows in every case, are left untouched.
            QuestionType? type = Type ?? CellType;

            if (type == QuestionType.panel)
                Elements = new List<Question>();

            if (
                type == QuestionType.checkbox ||
                type == QuestionType.dropdown ||
                type == QuestionType.radiogroup
            )
                Choices = new List<ItemValue>();

            if (type == QuestionType.multipletext)
                Items = new List<MultipleTextItem>();
        }


        /// <summary>
        /// Items is null unless InitializeCollectionProperties ran for a multipletext question or
        /// Items was set some other way; otherwise the Add throws NullReferenceException.
        /// </summary>
        public MultipleTextItem CreateItem()
        {
            MultipleTextItem result = new MultipleTextItem();
            Items.Add(result);
            return result;
        }

        /// <summary>
        /// Same precondition as CreateItem, but for Elements, which only a panel type initializes.
        /// </summary>
        public Question CreateElement()
        {
            Question result = new Question();
            Elements.Add(result);
            return result;
        }

        /// <summary>
        /// Unlike CreateItem and CreateElement, a null Choices list silently drops the value
        /// instead of throwing.
        /// </summary>
        public void CreateChoice(ItemValue result)
        {
            if (Choices != null)
            {
                Choices.Add(result);
            }
        }
    }

}
