// Stand-in for UniWWWKit's WWWResponseBase: the server envelope's code and info.
namespace UniWWWKit
{
    public class WWWResponseBase
    {
        public int responseCode;
        public string responseInfo;
    }
}
