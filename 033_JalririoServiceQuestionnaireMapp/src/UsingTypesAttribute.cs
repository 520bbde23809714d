/*
 * Tags a property with the question types it applies to; params allows listing several.
 */
using System;

namespace Jalririo.Service.Questionnaire.Mapping;

[AttributeUsage(AttributeTargets.Property)]
public class UsingTypesAttribute : Attribute
{
    public QuestionType[] Types;

    public UsingTypesAttribute(params QuestionType[] _types)
    {
        Types = _types;
    }
}
