/*
 * Data shapes passed between the questionnaire store and survey JSON. MappingInfo carries the
 * objects and flags that Macro fills before it serializes or deserializes a survey. Page,
 * MultipleTextItem, ItemValue and Node map JSON property names to members through Newtonsoft
 * attributes. ExtendedProperties holds two lookup dictionaries that start empty. Apart from
 * constructors, these types hold only one list helper and two implicit conversions.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Per-request state that Macro passes by ref to the related-object lookup and then to
    /// serialization. IsInstance and InDelegation steer how the template is mapped. IsMatrix
    /// together with Rows selects the per-row mode, in which Rows is a JSON array of object ids.
    /// Macro reads the INorvedexObject members after the lookup has run, without setting them
    /// itself.
    /// </summary>
    public class MappingInfo
    {
        public bool InDelegation { get; set; }

        public bool IsInstance { get; set; }

        public INorvedexObject AssessedObject { get; set;}

        public INorvedexObject Questionnaire { get; set; }

        public INorvedexObject Session { get; set; }

        public INorvedexObject Node { get; set; }

        public INorvedexObject QuestionnaireTemplate { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsMatrix { get; set; }

        public JArray Rows { get; set; }

        public MappingInfo() { }

        /// <summary>
        /// Macro uses this constructor for plain template serialization with false, false, null,
        /// null, so every object member stays null.
        /// </summary>
        public MappingInfo (bool inDelegation, bool isInstance, INorvedexObject assessedObject, INorvedexObject node)
        {
            InDelegation = inDelegation;
            IsInstance = isInstance;
            AssessedObject = assessedObject;
            Node = node;
            IsReadOnly = false;
        }
    }

    public class MultipleTextItem
    {
        /// <summary>
        /// The title is a JToken rather than a string, so it may be any JSON value, such as a plain
        /// string or an object.
        /// </summary>
        [JsonProperty("title")]
        public JToken Title { get; set; }

        [JsonProperty("idAbs")]
        public string IdAbs { get; set; }

        /// <summary>
        /// StringEnumConverter makes this value read and write as the enum member's name. It is
        /// null when the property is absent.
        /// </summary>
        [JsonProperty("inputType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public InputType? InputType { get; set; }

        [JsonProperty("isRequired")]
        public bool? IsRequired { get; set; }

        /// <summary>
        /// On deserialization this collects every JSON property that has no matching member, and on
        /// serialization it writes them back, so unknown settings survive a round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalData { get; set; }
    }

    public class Page
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("elements")]
        public IList<Question> Elements { get; set; }

        /// <summary>
        /// Elements is created here so that CreateElement can add at once and an empty page
        /// serializes with an empty elements array.
        /// </summary>
        public Page()
        {
            Elements = new List<Question>();
        }

        /// <summary>
        /// Appends a new Question to Elements and returns it, so the caller can fill it in place.
        /// </summary>
        public Question CreateElement()
        {
            var element = new Question();
            Elements.Add(element);
            return element;
        }
    }

    public class Node
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("builder")]
        public string Builder { get; set; }

        [JsonProperty("instance")]
        public string Instance { get; set; }

        [JsonProperty("questionnaireHeader")]
        public string QuestionnaireHeader { get; set; }

        public Node(string id, string builder, string instance, string questionnaireHeader)
        {
            Id = id;
            Builder = builder;
            Instance = instance;
            QuestionnaireHeader = questionnaireHeader;
        }
    }

    public class ExtendedProperties
    {
        public IDictionary<string, string> Questions { get; set; }

        /// <summary>
        /// The keys are of type object, so lookups depend on each key's own equality.
        /// </summary>
        public IDictionary<object, string> Items { get; set; }
        public ExtendedProperties()
        {
            Questions = new Dictionary<string, string>();
            Items = new Dictionary<object, string>();
        }
    }

    public class ItemValue
    {
        [JsonProperty("text")]
        public JToken Text { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Nullable, so an item without a numeric answer value carries null rather than zero.
        /// </summary>
        [JsonProperty("answerValue")]
        public double? AnswerValue { get; set; }

        [JsonProperty("idAbs")]
        public string IdAbs { get; set; }
        /// <summary>
        /// Creates a new instance of the <c>ItemValue</c> class.
        /// </summary>
        public ItemValue()
        {

        }
        /// <summary>
        /// Creates a new instance of the <c>ItemValue</c> class.
        /// </summary>
        /// <param name="value">The value.</param>
        private ItemValue(string value)
        {
            Value = value;
        }
        /// <summary>
        /// Defines an implicit conversion of a <c>string</c> to an <c>ItemValue</c>.
        /// </summary>
        /// <param name="value"></param>
        public static implicit operator ItemValue(string value)
        {
            return new ItemValue(value);
        }
        /// <summary>
        /// Defines an implicit conversion of a <c>double</c> to an <c>ItemValue</c>.
        /// </summary>
        /// <param name="value"></param>
        public static implicit operator ItemValue(double value)
        {
            // double.ToString() uses the current culture, so 2.5 may become "2.5" or "2,5".
            return new ItemValue(value.ToString());
        }
        /// <summary>
        /// Excluded from JSON in both directions, unlike the extension-data dictionary on
        /// MultipleTextItem.
        /// </summary>
        [JsonIgnore]
        public IDictionary<string, JToken> AdditionalData { get; set; }
    }
}
