// Stand-in for the group server's client library (GroupShareKit): the credentials a client signs in with.
namespace Garletor.Community.GroupShareKit.Http
{
    public class Credentials
    {
        public Credentials(string token, string login, string password, string bearerId)
        {
            Token = token;
            Login = login;
            Password = password;
            BearerId = bearerId;
        }

        public string Token { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public string BearerId { get; private set; }
    }
}
