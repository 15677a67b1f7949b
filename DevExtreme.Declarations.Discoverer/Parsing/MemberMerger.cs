/*
 * Merges one documentation Member into another in place, filling only what the target lacks, so
 * values already on the target win over the source. Members whose source is named "action" get
 * special type merging, with fields of the source's inline-object parameter inserted into the
 * target's. Defaults combine only when both sides hold member-value defaults, while conditional
 * defaults from the source overwrite matching keys and source locations are added to the target's.
 * Deprecation is combined with OR, and hidden state is copied only when the target never set it.
 */
using System.Linq;
using static DevExtreme.Declarations.DataTypes;
using DevExtreme.Infrastructure;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.Declarations.Discoverer.Parsing
{
    public class MemberMerger :
        IMemberMerger
    {
        /// <summary>
        /// Repeated calls with different sources give priority to earlier ones, because each plain
        /// field is filled only while still null.
        /// </summary>
        public virtual void MergeInto(Member target, Member source)
        {
            target.Name = target.Name ?? source.Name;

            // The check reads the source's internal name, not the target's, and ignores case.
            if (source.InternalName.EqualsIgnoreCase("action"))
            {
                // Looks for the one inline-object parameter across the target's function types;
                // more than one makes SingleOrDefault throw, and null Types gives null through the
                // conditional chain.
                var targetHandlerParam = target.Types
                    ?.OfType<DataTypes.Function>()
                    ?.SelectMany(f => f.Params)
                    ?.SelectMany(p => p.Types)
                    ?.OfType<DataTypes.InlineObject>()
                    ?.SingleOrDefault();

                if (targetHandlerParam == null)
                {
                    // Without such a parameter the target's types are replaced by the source's
                    // outright, even if the target already had types.
                    target.Types = source.Types;
                }
                else
                {
                    var sourceHandlerParam = source.Types
                        ?.OfType<DataTypes.Function>()
                        ?.SelectMany(f => f.Params)
                        ?.SelectMany(p => p.Types)
                        ?.OfType<DataTypes.InlineObject>()
                        ?.SingleOrDefault();

                    var sourceFieldsPosition = 0;
                    if (sourceHandlerParam != null)
                    {
                        foreach (var field in sourceHandlerParam.Fields)
                        {
                            // The counter passes positions 0, 1, 2 and so on in source field
                            // order, so the source fields keep their own order among the target's.
                            targetHandlerParam.InsertField(new DataTypes.InlineObject.Field(field.Name, field.Types), sourceFieldsPosition++);
                        }
                    }
                }
            }
            else
            {
                target.Types = target.Types ?? source.Types;
            }

            MergeDefaults(target, source);
            MergeConditionalDefaults(target, source);
            MergeSourceLocations(target, source);
            target.AcceptableValues = target.AcceptableValues ?? source.AcceptableValues;
            target.Description = target.Description ?? source.Description;
            target.ParentID = target.ParentID ?? source.ParentID;
            target.DeprecationNote = target.DeprecationNote ?? source.DeprecationNote;
            target.ModuleName = target.ModuleName ?? source.ModuleName;
            target.DefaultExport = target.DefaultExport ?? source.DefaultExport;
            target.ReturnTypes = target.ReturnTypes ?? source.ReturnTypes;
            // The result is deprecated if either side is.
            target.IsDeprecated = target.IsDeprecated || source.IsDeprecated;

            // IsHiddenVal is the nullable state behind IsHidden, so an explicit false on the
            // target is kept and only an unset target takes the source's value.
            if (!target.IsHiddenVal.HasValue && source.IsHiddenVal.HasValue)
            {
                target.IsHidden = source.IsHidden;
            }
        }

        /// <summary>
        /// A scalar default is never combined: the target keeps its own, and only when both are
        /// member values are missing keys added, so target {a:1} with source {a:2, b:3} becomes
        /// {a:1, b:3}.
        /// </summary>
        private static void MergeDefaults(Member target, Member source)
        {
            if (source.Default == null)
            {
                return;
            }

            if (target.Default == null)
            {
                target.Default = source.Default;
            }
            else
            {
                var targetHandlerDefault = target.Default as DefaultValue.MemberValue;
                if (targetHandlerDefault != null)
                {
                    var sourceHandlerDefault = source.Default as DefaultValue.MemberValue;
                    if (sourceHandlerDefault != null)
                    {
                        foreach (var pair in sourceHandlerDefault.Values)
                        {
                            if (!targetHandlerDefault.Values.ContainsKey(pair.Key))
                            {
                                targetHandlerDefault.Values.Add(pair);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other fields, the source wins here: target {a:1} with source {a:2, b:3}
        /// becomes {a:2, b:3}.
        /// </summary>
        private static void MergeConditionalDefaults(Member target, Member source)
        {
            if (source.ConditionalDefaults == null)
            {
                return;
            }

            if (target.ConditionalDefaults == null)
            {
                target.ConditionalDefaults = new System.Collections.Generic.Dictionary<string, DefaultValue>();
            }

            foreach (var pair in source.ConditionalDefaults)
            {
                target.ConditionalDefaults[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Runs only when the source has at least one location; the target collection is created on
        /// demand and every source location is added to it.
        /// </summary>
        private static void MergeSourceLocations(Member target, Member source)
        {
            if (source.SourceLocations?.Count > 0)
            {
                if (target.SourceLocations == null)
                {
                    target.SourceLocations = FileLocation.CreateSourceLocation();
                }

                foreach (var location in source.SourceLocations)
                {
                    target.SourceLocations.Add(location);
                }
            }
        }
    }
}
