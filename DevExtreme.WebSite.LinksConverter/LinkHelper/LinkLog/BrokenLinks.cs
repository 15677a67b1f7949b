/*
 * Single shared LinkLog of links that could not be resolved, created on first access and written
 * to a file by Program at exit.
 */
namespace DevExtreme.WebSite.LinksConverter.LinkHelper.LinkLog
{
    class BrokenLinks: LinkLog
    {
        private BrokenLinks() { }

        static BrokenLinks _instance;

        public static BrokenLinks Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BrokenLinks();
                }
                return _instance;
            }
        }
    }
}
