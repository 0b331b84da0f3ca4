/*
 * Carries a user's name, password and token as plain strings.
 */
namespace Common.Dtos
{
    public class UserDto
    {
        public string Password { get; set; }
        public string Token { get; set; }
        public string Username { get; set; }
    }
}
