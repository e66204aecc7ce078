/*
 * Holds a titled block of text, set once in the constructor and exposed read-only.
 */
namespace Telranix.Core
{
    public class FSText : Asset
    {
        private string _title;
        private string _content;

        public FSText(string title, string content)
        {
            _title = title;
            _content = content;
        }

        public string Title
        {
            get { return _title; }
        }

        public string Content
        {
            get { return _content; }
        }
    }
}
