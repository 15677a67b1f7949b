/*
 * Holds the scripts revision and tools version strings of the model.
 */
namespace DevExtreme.IntegrationDataGenerator.Model
{
    public class Meta {
        public string ScriptsRevision { get; set; }
        public string ToolsVersion { get; set; }
    }
}
