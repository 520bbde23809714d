/*
 * Asks the manager's SSP channel for environment and per-environment database listings as XML text
 * and returns that text unchanged. It marks the result as an error when the root element is not
 * one the matching model type's XmlSerializer accepts. The serializer is used only for this check;
 * the XML is never turned into objects here.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Norvedex.Bridge.Core;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge
{
    public class AdminBridge : IAdminBridge
    {
        private readonly IJalririoManager _jalririoManager;

        public AdminBridge()
            : this(new JalririoManager("", ""))
        {
        }

        internal AdminBridge(IJalririoManager jalririoManager)
        {
            _jalririoManager = jalririoManager;
        }

        public JalririoResult GetEnvironments()
        {
            var result = new JalririoResult { Result = _jalririoManager.CallSsp("env", "", "") };

            XmlSerializer ser = new XmlSerializer(typeof(JalririoEnvironments));

            // A null reply is treated as empty text so the stream can still be built.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(result.Result ?? "")))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                result.IsError = !ser.CanDeserialize(reader);
                return result;
            }
        }

        public JalririoResult GetRepositories(string environmentId)
        {
            // The environment id is appended as it is, so an id of 7 sends "env=7".
            var result = new JalririoResult { Result = _jalririoManager.CallSsp("base", "env=" + environmentId, "") };

            XmlSerializer ser = new XmlSerializer(typeof(JalririoEnvironmentDatabases));

            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(result.Result ?? "")))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                result.IsError = !ser.CanDeserialize(reader);
                return result;
            }
        }
    }
}
