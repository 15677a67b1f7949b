/*
 * Reads the TS declarations JSON into DeclarationsMeta. It first binds the JSON to plain surrogate
 * structs, then converts each member surrogate into a MemberMeta and passes the type table through
 * unchanged. Writing hands the value straight back to the serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure;
using Newtonsoft.Json;

namespace DevExtreme.Declarations.Discoverer.Serialization {
    internal class RawMetaConverter : JsonConverter<DeclarationsMeta> {
        public override void WriteJson(JsonWriter writer, DeclarationsMeta value, JsonSerializer serializer) => serializer.Serialize(writer, value);

        public override DeclarationsMeta ReadJson(JsonReader reader, Type objectType, DeclarationsMeta existingValue, bool hasExistingValue, JsonSerializer serializer) {
            // Json.NET fills the surrogate structs by matching JSON property names to their field
            // names.
            var surrogate = serializer.Deserialize<Surrogate>(reader);
            return new DeclarationsMeta(surrogate.Members.Select(GetMemberMeta), surrogate.Types);
        }

        private MemberMeta GetMemberMeta(MemberSurrogate memberSurrogate) {
            var tags = new MultiValueDictionary();
            string fileNamespace = null;
            foreach (var (tag, values) in memberSurrogate.Tags) {
                // This tag becomes the file namespace rather than a tag, and Single throws unless
                // it carries exactly one value.
                if (tag == "prevFileNamespace") {
                    fileNamespace = values.Single();
                } else if (values.Length > 0) {
                    tags.AddRange(tag, values);
                } else {
                    // A tag with an empty value array is kept with a single empty value, so a
                    // lookup by the tag's key still finds it.
                    tags.Add(tag, "");
                }
            }
            return new MemberMeta(
                tags,
                new FileLocation(memberSurrogate.Location.File, 0, 0, 0),
                fileNamespace,
                memberSurrogate.Optional,
                memberSurrogate.Type,
                null,
                default,
                "",
                null
            );
        }

        internal struct Surrogate {
            public MemberSurrogate[] Members;
            public Dictionary<string, TypeMeta> Types;
        }

        internal struct MemberSurrogate {
            public Dictionary<string, string[]> Tags;
            public LocationSurrogate Location;
            public bool Optional;
            public TsType? Type;
            public Dictionary<string, TypeParameterMeta> TypeParameters;
        }

        internal struct LocationSurrogate {
            public string File;
        }

        internal struct TypeParameterMeta {
            public TypeMeta defaultValue;
        }
    }
}
