namespace Norvedex.WebServices.ImportExport.Controllers.Models
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Information message model.
    /// </summary>
    [DataContract]
    public class InfoMsg<T>
    {
        public InfoMsg(T message)
        {
            Message = message;
        }

        /// <summary>
        /// Gets or sets Message.
        /// </summary>
        [JsonProperty("message")]
        [DataMember(Name = "message")]
        public T Message { get; set; }
    }
}
