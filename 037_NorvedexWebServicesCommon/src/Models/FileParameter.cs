namespace Norvedex.WebServices.Common.Models
{
    /// <summary>
    /// Structure providing information to upload a file
    /// </summary>
    public class FileParameter
    {
        /// <summary>
        /// Name and raw bytes of a file to upload.
        /// </summary>
        public string FileName { get; set; }

        public byte[] FileContent { get; set; }
    }
}
