/*
 * Flags that choose what to update: status is 1, questionnaire is 2, and both combined are 3.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using System;

    [Flags]
    public enum UpdateMode
    {
        StatusOnly = 1,
        QuestionnaireOnly = StatusOnly << 1,
        QuestionnaireAndStatus = QuestionnaireOnly|StatusOnly
    }
}
