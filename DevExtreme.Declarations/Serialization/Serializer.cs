/*
 * Writes member trees to indented JSON and reads them back, with HierarchicalMemberSurrogate and
 * SurrogateManager doing the per-member conversion. Writing wraps each member, sorts the
 * surrogates by InternalName at every level and serializes a Root with automatic type names.
 * Reading first rejects any $type outside the program assemblies, primitives, string and generic
 * collections from the core library. Only then does Json.NET deserialize, and each top-level
 * surrogate is unwrapped into a finished member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExtreme.Declarations.MetaDataModel;
using DevExtreme.Infrastructure.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace DevExtreme.Declarations.Serialization
{
    public class Serializer
    {
        public static string SerializeMembers(
            IEnumerable<HierarchicalMember> members,
            IReadOnlyDictionary<string, DevExtreme.Declarations.MetaDataModel.TypeMeta> types,
            string scriptsRevision,
            string toolsVersion)
        {
            // Sorting puts siblings in InternalName order at every depth, whatever order the
            // members arrived in.
            var internalMembers = members.Select(m => new HierarchicalMemberSurrogate(m)).ToList();
            SortMembers(internalMembers);
            var container = new Root()
            {
                ScriptsRevision = scriptsRevision,
                ToolsVersion = toolsVersion,
                Members = internalMembers.ToArray(),
                Types = types
            };
            // Nulls are dropped and enums are written as names; Auto adds $type only where the
            // runtime type differs from the declared one, such as surrogates inside DataType
            // arrays.
            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new[] { new StringEnumConverter() }
            };

            return JsonConvert.SerializeObject(container, settings);
        }

        /// <summary>
        /// Recurses through NestedMembers, which Wrap always sets to a list, so no null check is
        /// needed.
        /// </summary>
        private static void SortMembers(List<HierarchicalMemberSurrogate> members)
        {
            members.Sort(Comparison);
            foreach (var member in members)
            {
                SortMembers(member.NestedMembers);
            }
        }

        public static IReadOnlyList<HierarchicalMember> DeserializeMembers(string json)
        {
            return Deserialize(json).Members;
        }

        public static Declarations Deserialize(string json)
        {
            // The $type check runs on a separate parse before deserialization, so a disallowed
            // type name fails the call before any object is built.
            EnsureKnownTypeNames(JToken.Parse(json));

            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Converters = new JsonConverter[] { new SurrogateManager() }
            };

            // SurrogateManager is passed as a converter, so it creates every surrogate with itself
            // as the manager.
            var container = JsonConvert.DeserializeObject<Root>(json, settings);

            // Unwrap is called only after the whole Root has been read; it completes the members
            // and resolves their cross-references by name.
            return new Declarations(
                container.Members.Select(s => s.Unwrap()).ToArray(),
                container.Types,
                container.ScriptsRevision,
                container.ToolsVersion
            );
        }

        /// <summary>
        /// Checks every $type property at any depth; a non-string value, or a name that does not
        /// resolve to a known type, throws. A non-container root has nothing to check.
        /// </summary>
        private static void EnsureKnownTypeNames(JToken token)
        {
            if (!(token is JContainer container))
            {
                return;
            }
            foreach (var property in container.Descendants().OfType<JProperty>())
            {
                if (property.Name != "$type")
                {
                    continue;
                }
                if (property.Value.Type != JTokenType.String || !IsKnownType(ResolveTypeName((string)property.Value)))
                {
                    throw new JsonSerializationException("Type specified in JSON '" + property.Value + "' is not supported.");
                }
            }
        }

        private static Assembly[] ProgramAssemblies()
        {
            return new[] {
                typeof(Serializer).Assembly,
                typeof(HierarchicalMember).Assembly,
                typeof(DevExtreme.Declarations.MetaDataModel.TypeMeta).Assembly
            };
        }

        /// <summary>
        /// mscorlib is mapped to the running core library; any other name gets the first listed
        /// assembly with the same simple name, or null.
        /// </summary>
        private static Assembly ResolveAssembly(AssemblyName name)
        {
            if (name.Name == "mscorlib")
            {
                return typeof(object).Assembly;
            }
            return ProgramAssemblies()
                .Concat(new[] { typeof(object).Assembly, typeof(Dictionary<,>).Assembly })
                .FirstOrDefault(a => a.GetName().Name == name.Name);
        }

        /// <summary>
        /// Resolves without throwing; when the name has no assembly part, the type resolver falls
        /// back to Type.GetType.
        /// </summary>
        private static Type ResolveTypeName(string typeName)
        {
            return Type.GetType(
                typeName,
                ResolveAssembly,
                (assembly, name, ignoreCase) => assembly != null ? assembly.GetType(name, false, ignoreCase) : Type.GetType(name, false, ignoreCase),
                false);
        }

        /// <summary>
        /// Example: a closed List of a program type passes, because List&lt;&gt; is an enumerable
        /// System.Collections.Generic type in the core library and its argument comes from a
        /// program assembly; System.IO.FileInfo fails every test.
        /// </summary>
        private static bool IsKnownType(Type type)
        {
            if (type == null)
            {
                return false;
            }
            if (type.IsArray)
            {
                return IsKnownType(type.GetElementType());
            }
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                return IsKnownType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsKnownType);
            }
            if (type.IsPrimitive || type == typeof(string))
            {
                return true;
            }
            if (ProgramAssemblies().Contains(type.Assembly))
            {
                return true;
            }
            return type.Namespace == "System.Collections.Generic"
                && (type.Assembly == typeof(object).Assembly || type.Assembly == typeof(Dictionary<,>).Assembly)
                && typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
        }

        private static readonly System.Comparison<HierarchicalMemberSurrogate> Comparison =
            (m1, m2) => StringHelper.CompareUniversally(m1.InternalName, m2.InternalName);
    }
}
