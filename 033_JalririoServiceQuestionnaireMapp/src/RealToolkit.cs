using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Does not derive from RealNorvedexWrapperObject. It holds the NorvedexToolkit directly and forwards
    /// each call to it unchanged.
    /// </summary>
    internal class RealToolkit : INorvedexToolkit
    {
        private readonly NorvedexToolkit _RealToolkit;

        public RealToolkit(NorvedexToolkit toolkit)
        {
            this._RealToolkit = toolkit;
        }

        public NorvedexId GenerateId()
        {
            return this._RealToolkit.GenerateId();
        }

        public string GetString64FromId(NorvedexId objectId)
        {
            return this._RealToolkit.GetString64FromId(objectId);
        }

        public bool IsSameId(NorvedexId objectId1, NorvedexId objectId2)
        {
            return this._RealToolkit.IsSameId(objectId1, objectId2);
        }
    }
}
