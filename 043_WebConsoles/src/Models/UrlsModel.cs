/*
 * One console link: setting number and key, target Url, and icon and CSS class strings.
 */
namespace WebConsoles.Models {
    
    public class UrlsModel {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Url { get; set; }
        public string Img { get; set; }
        public string Class { get; set; }
    }
}
