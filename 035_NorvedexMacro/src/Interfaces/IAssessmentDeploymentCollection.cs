/*
 * Declares how assessment collections are filled. Both overloads return the collection through an
 * out parameter, and the longer one also takes a tree path and a parameter string. A separate
 * member computes a parameter value and returns it as an out object.
 */
using System;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IAssessmentDeploymentCollection
    {
        void AssessmentCollectionFill(NorvedexObject mgobjAssessmentCollection, out NorvedexCollection mgcolCollection);

        void AssessmentCollectionFill(NorvedexObject mgobjAssessmentCollection, out NorvedexCollection mgcolCollection,
            String strTreePath, String strParameters);

        void ComputeValueForParameterValue(out NorvedexObject oParamValue);
    }

    #endregion
}
