/*
 * Loads a JSON syntax model once and serves Angular, React and Vue selector names by documentation
 * id. Init must run before Instance is read, because Instance stays null until then. Each call to
 * Init replaces the shared adapter.
 */
using DevExtreme.Declarations;
using DevExtreme.WebSite.SyntaxDataGenerator.DataModel;
using System.IO.Abstractions;
using Newtonsoft.Json;

namespace DevExtreme.WebSite.ContentMapCreator.Syntax
{
    class SyntaxAdapter
    {
        private readonly SyntaxProvider AngularSyntax = new SyntaxProvider();

        private readonly SyntaxProvider ReactSyntax = new SyntaxProvider();

        private readonly SyntaxProvider VueSyntax = new SyntaxProvider();

        public static SyntaxAdapter Instance => _syntaxAdapter;

        private static SyntaxAdapter _syntaxAdapter;

        /// <summary>
        /// Each entry's key is offered to all three providers. A framework whose value is null gets
        /// no mapping, since SetName ignores null selectors.
        /// </summary>
        private SyntaxAdapter(Root root)
        {
            foreach (var entry in root.Entries)
            {
                AngularSyntax.SetName(entry.Key, entry.Value.Angular);
                ReactSyntax.SetName(entry.Key, entry.Value.React);
                VueSyntax.SetName(entry.Key, entry.Value.Vue);
            }
        }

        public static void Init(string pathToModel, IFileSystem io = null)
        {
            // Uses the real file system when no abstraction is passed.
            io ??= new FileSystem();
            _syntaxAdapter = new SyntaxAdapter(JsonConvert.DeserializeObject<Root>(io.File.ReadAllText(pathToModel)));
        }

        public string GetAngularSelector(string docId) => AngularSyntax.GetName(docId);

        public string GetReactSelector(string docId) => ReactSyntax.GetName(docId);

        public string GetVueSelector(string docId) => VueSyntax.GetName(docId);
    }
}
