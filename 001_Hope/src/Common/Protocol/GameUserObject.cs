/*
 * Minimal user record holding only an id and a username.
 */
namespace Hope.Common.Protocol
{
    public class GameUserObject
    {
        public int id;
        public string username;
    }
}
