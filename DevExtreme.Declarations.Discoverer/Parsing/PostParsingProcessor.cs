/*
 * Lazily filters parsed member metadata, yielding only entries whose raw tags pass a validator
 * that requires docid and reports custom_default.
 */
using System.Collections.Generic;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure.Diagnostics;

namespace DevExtreme.Declarations.Discoverer.Parsing {
    internal class PostParsingProcessor {
        public IEnumerable<MemberMeta> Process(IReadOnlyCollection<MemberMeta> membersMeta)
        {
            // Because this is an iterator, this message and every check run only when the result
            // is enumerated.
            Log.Info("Post-parsing validations...\n");

            foreach (var data in membersMeta)
            {
                if (!_rawAttrsValidator.IsValid(data.Tags, data.SourceLocation))
                {
                    continue;
                }

                yield return data;
            }
        }

        public PostParsingProcessor()
        {
            _rawAttrsValidator =
                new RawAttrsValidator { RequiredAttrs = new[] { MembersFileParser.TAG_DOCID }, ForbiddenAttrs = new[] { "custom_default" } };
        }

        private readonly RawAttrsValidator _rawAttrsValidator;
    }
}
