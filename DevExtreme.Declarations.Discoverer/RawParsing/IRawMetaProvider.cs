/*
 * Supplies the raw declarations metadata as a DeclarationsMeta object.
 */
using DevExtreme.Declarations.MetaDataModel;

namespace DevExtreme.Declarations.Discoverer.RawParsing
{
    public interface IRawMetaProvider
    {
        public DeclarationsMeta GetRawMetaData();
    }
}
