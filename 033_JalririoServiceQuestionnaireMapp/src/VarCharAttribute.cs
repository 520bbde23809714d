/*
 * Marker attribute carrying no data, placed on Question.Title and Description.
 */
using System;

namespace Jalririo.Service.Questionnaire.Mapping;


[AttributeUsage(AttributeTargets.Property)]
public class VarCharAttribute : Attribute
{
    public VarCharAttribute()
    {
    }
}
