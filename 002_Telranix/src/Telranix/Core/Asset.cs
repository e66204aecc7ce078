namespace Telranix.Core
{
    public class Asset
    {
        protected const string UriRoot = "http://assets.example/";
    }
}
