/*
 * Lists the question kinds a questionnaire can map, each marked for data-contract serialization
 * under its own lowercase name.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum QuestionType
    {
        [EnumMember]
        boolean, 
        [EnumMember]
        checkbox, 
        [EnumMember]
        comment, 
        [EnumMember]
        dropdown, 
        [EnumMember]
        multipletext, 
        [EnumMember]
        panel, 
        [EnumMember]
        radiogroup, 
        [EnumMember]
        rating, 
        [EnumMember]
        text, 
        /// <summary>
        /// The @ prefix lets the keyword object serve as a member name, so this member is named,
        /// and serialized as, object.
        /// </summary>
        [EnumMember]
        @object, 
        [EnumMember]
        number, 
        [EnumMember]
        date, 
        [EnumMember]
        imagepicker, 
        [EnumMember]
        file, 
        [EnumMember]
        matrixdropdown
    }
}
