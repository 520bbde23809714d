/*
 * Carries the per-request context the survey serializers read. Its flags record delegation,
 * instance versus template rendering, and matrix mode; its other members hold the related platform
 * objects and the row ids. The default constructor leaves every flag false and every reference
 * null.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using global::Norvedex.Macro.API;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Utility class to store some field such as Assessed object
    /// </summary>
    public class MappingInfo
    {
        public bool InDelegation { get; set; }

        public bool IsInstance { get; set; }

        public bool IsMatrix { get; set; }

        public INorvedexObject AssessedObject { get; set; }

        public INorvedexObject Questionnaire { get; set; }

        public INorvedexObject Session { get; set; }

        public INorvedexObject Node { get; set; }

        public INorvedexObject QuestionnaireTemplate { get; set; }

        public bool IsReadOnly { get; set; }

        public JArray Rows { get; set; }

        public MappingInfo()
        {
            
        }

        /// <summary>
        /// Used for template rendering; IsMatrix and Rows keep their defaults.
        /// </summary>
        public MappingInfo(bool inDelegation, bool isInstance, INorvedexObject assessedObject, INorvedexObject node)
        {
            this.InDelegation = inDelegation;
            this.IsInstance = isInstance;
            this.AssessedObject = assessedObject;
            this.Node = node;
            this.IsReadOnly = false;
        }
    }
}
