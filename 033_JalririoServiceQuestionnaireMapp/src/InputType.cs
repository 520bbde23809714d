/*
 * Lists the data-contract input kinds date, number and text, which are serialized by their member
 * names.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum InputType
    {
        [EnumMember]
        date,
        [EnumMember]
        number,
        [EnumMember]
        text
    }
}
