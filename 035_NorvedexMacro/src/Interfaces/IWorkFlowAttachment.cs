/*
 * Declares attachment retrieval from a workflow context wrapper and an attachment collection, with
 * no return value.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    public interface IWorkflowAttachment
    {
        void GetAttachments(NorvedexWrapperObject objWorkflowContextAction, NorvedexCollection mgcollAttachmentObjects);
    }
}
