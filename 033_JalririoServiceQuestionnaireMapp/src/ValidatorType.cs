/*
 * Lists the validator kinds for data-contract serialization, with explicit values from zero to
 * five, so each number stays fixed even if members are reordered.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum ValidatorType
    {
        [EnumMember]
        numeric = 0,
        [EnumMember]
        text = 1,
        [EnumMember]
        answercount = 2,
        [EnumMember]
        regex = 3,
        [EnumMember]
        email = 4,
        [EnumMember]
        expression = 5
    }
}
