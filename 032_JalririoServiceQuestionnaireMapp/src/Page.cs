namespace Jalririo.Service.Questionnaire.Mapping
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Wrap a Survey.JS Page 
    /// </summary>
    public class Page
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("elements")]
        public IList<Question> Elements { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Page()
        {
            // Elements starts out empty so that CreateElement can add to it straight away.
            this.Elements = new List<Question>();
        }

        /// <summary>
        /// Create a Survey.JS default element
        /// </summary>
        /// <returns>A Survey.JS element</returns>
        public Question CreateElement()
        {
            // The new question is already attached to the page before the caller fills it in.
            var question = new Question();
            this.Elements.Add(question);
            return question;
        }       
    }
}
