namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Late-bound calls on a wrapped platform object, by member name.
    /// </summary>
    public interface INorvedexWrapperObject
    {
        void InvokePropertyPut(string property, params object[] args);

        T InvokeFunction<T>(string function, params object[] args);

        void InvokeMethod(string method, params object[] args);
    }
}
