/*
 * Stores and reads back a JSON snapshot of a questionnaire's nodes. Archivate runs the macro's
 * survey generation for each node, collects the builder, instance and header data under the node's
 * id, and writes the serialized list into the snapshot property. Serialize later reads that
 * property, finds one node by id and copies its stored data into the caller's ResponseContent, so
 * it only finds nodes after Archivate has run.
 */
using Jalririo.ApplicationServer.WebServices;
using Norvedex.Macro.API;
using System;
using Newtonsoft.Json;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public class QuestionnaireArchive
    {
        public void Archivate(Macro macro, INorvedexObject mgQuestionnaire)
        {
            var root = mgQuestionnaire.Root;
            var nodes = mgQuestionnaire.GetCollection(Utilities.Query_GetNodes_From_Questionnaire, 1, null, 1, null);
            Questionnaire questionnaire = new Questionnaire();
            foreach (INorvedexObject mgNode in nodes)
            {
                ResponseContent content = new ResponseContent();
                // A fresh ResponseContent per node keeps one node's output from leaking into the
                // next.
                macro.GenerateSurveyInstance(root, mgNode, null, null, content, false);
                Node node = new Node(mgNode.GetPropertyValue(Utilities.MA_IdAbs, "ASCII"), content.BuilderData, content.InstanceData, content.QuestionnaireHeader);
                questionnaire.Nodes.Add(node);
            }
            var result = JsonConvert.SerializeObject(questionnaire);
            mgQuestionnaire.SetPropertyValue(Utilities.MA_Questionnaire_Snapshot, result);
        }

        public void Serialize(INorvedexObject mgQuestionnaire, string nodeId, ResponseContent content)
        {
            var result = mgQuestionnaire.GetPropertyValue(Utilities.MA_Questionnaire_Snapshot, "display");
            // With no snapshot stored, content is left untouched, without a message.
            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    var questionnaire = JsonConvert.DeserializeObject<Questionnaire>(result);
                    foreach (var current in questionnaire.Nodes)
                    {
                        // The first node with a matching id wins; later duplicates are never
                        // reached.
                        if (current.Id == nodeId)
                        {
                            content.IsOK = true;
                            content.BuilderData = current.Builder;
                            content.InstanceData = current.Instance;
                            content.QuestionnaireHeader = current.QuestionnaireHeader;
                            return;
                        }
                    }
                    // IsOK is not set here, so it keeps whatever value the caller gave it.
                    content.Message = "Unfound node " + nodeId;
                }
                catch (Exception ex)
                {
                    // Malformed JSON is reported through the message instead of being thrown to
                    // the caller.
                    content.Message = ex.Message;
                }
            }
        }
    }
}
