/*
 * Carries two free-form additional attribute strings.
 */
namespace Common.Dtos
{
    public class WebsiteInformationDto
    {
        public string AdditionalAttribute1 { get; set; }
        public string AdditionalAttribute2 { get; set; }
    }
}
