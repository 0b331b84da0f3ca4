/*
 * Carries a web page's name, URL and content as plain strings.
 */
namespace Common.Dtos
{
    public class WebpageDto
    {
        public string Content { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
