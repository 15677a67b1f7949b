/*
 * Single shared LinkLog of links whose site or markdown target was rewritten, created on first
 * access and written to a file by Program at exit.
 */
namespace DevExtreme.WebSite.LinksConverter.LinkHelper.LinkLog
{
    public class ResolvedLinks : LinkLog
    {
        ResolvedLinks() { }

        static ResolvedLinks _instance;

        public static ResolvedLinks Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResolvedLinks();
                }
                return _instance;
            }
        }
    }
}
