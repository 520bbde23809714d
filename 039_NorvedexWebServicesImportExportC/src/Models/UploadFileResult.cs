/*
 * Plain data holder with one flag and three strings, all publicly settable and never checked here.
 */
namespace Norvedex.WebServices.ImportExport.Controllers.Models
{
    public class UploadFileResult
    {
        public bool     success                 {get;set;}
        public string   idUploadSession         {get;set;}
        public string   clientFileName          {get;set;}
        /// <summary>
        /// Nothing here derives this from clientFileName, so whoever builds the object must set
        /// both.
        /// </summary>
        public string   clientFileNameSanitized {get;set;}
    }
}
