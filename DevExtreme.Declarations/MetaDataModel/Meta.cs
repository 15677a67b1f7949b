/*
 * Defines the declaration metadata model. MemberMeta holds a member's tags, source location,
 * namespace and type. TypeMeta describes a named type through its props and type parameters.
 * PropType is a recursive tree describing property types. Every field is readonly, set once by its
 * constructor, except in FuncParam.
 */
using System;
using System.Collections.Generic;
using DevExtreme.Infrastructure;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace DevExtreme.Declarations.MetaDataModel {
    /// <summary>
    /// The EnumMember attributes map the strings "object" and "enum" to these members for
    /// serialization.
    /// </summary>
    public enum MetaKind {
        [EnumMember(Value = "object")] Object,
        [EnumMember(Value = "enum")] Enum,
    }

    public struct MemberMeta {
        public readonly MultiValueDictionary Tags;
        public readonly FileLocation SourceLocation;
        public readonly string FileNamespace;
        public readonly bool? IsOptional;
        public readonly TsType? Type;
        public readonly string OptionsType;
        public readonly MetaKind Kind;
        public readonly string ValueType;
        public readonly string[] Values;

        /// <summary>
        /// Only the tags, source location and namespace are required. Kind defaults to Object, and
        /// every other optional argument defaults to null.
        /// </summary>
        public MemberMeta(MultiValueDictionary tags, FileLocation sourceLocation, string fileNamespace, bool? isOptional = null, TsType? type = null, string optionsType = null, MetaKind kind = MetaKind.Object, string valueType = null, string[] values = null) {
            Tags = tags;
            SourceLocation = sourceLocation;
            FileNamespace = fileNamespace;
            IsOptional = isOptional;
            Type = type;
            OptionsType = optionsType;
            Kind = kind;
            ValueType = valueType;
            Values = values;
        }
    }

    public enum PropTypeKind {
        Value,
        Reference,
        Union,
        Intersection,
        Literal,
        GenericArgument,
        Function
    }

    /// <summary>
    /// Describes a type as a tree. Args, Types and ReturnType hold nested PropType nodes, and
    /// Params maps parameter names to FuncParam entries, each of which wraps another PropType.
    /// </summary>
    public class PropType {
        public readonly PropTypeKind Kind;
        public readonly bool Array;

        public readonly string Id;

        public readonly PropType[] Args;

        public readonly PropType[] Types;

        public readonly object Value;

        public readonly Dictionary<string, FuncParam> Params;
        public readonly PropType ReturnType;

        public PropType(
            PropTypeKind kind,
            bool? array,
            string id,
            PropType[] args,
            PropType[] types,
            object value,
            Dictionary<string, FuncParam> @params,
            PropType returnType
        ) {
            Kind = kind;
            // A null array flag is stored as false, so Array is true only when true was passed.
            Array = array == true;
            Id = id;
            Args = args;
            Types = types;
            Value = value;
            Params = @params;
            ReturnType = returnType;
        }
    }

    /// <summary>
    /// The fields are mutable. The constructor always sets Spread to true or false, but
    /// default(FuncParam) leaves both Type and Spread null.
    /// </summary>
    public struct FuncParam {
        public PropType Type;
        public bool? Spread;

        public FuncParam(PropType type, bool spread = false) {
            Type = type;
            Spread = spread;
        }
    }

    public struct TypeMeta {
        public readonly IReadOnlyDictionary<string, TypeProp> Props;
        /// <summary>
        /// Values may be null; GetTypeParamsForIntegration returns no names when every value is
        /// null.
        /// </summary>
        public readonly IReadOnlyDictionary<string, PropType> TypeParams;
        public readonly MetaKind Kind;

        public readonly string ValueType;
        public readonly string[] Values;

        public TypeMeta(IReadOnlyDictionary<string, TypeProp> props, IReadOnlyDictionary<string, PropType> typeParams, MetaKind kind, string valueType, string[] values) {
            Props = props;
            TypeParams = typeParams;
            Kind = kind;
            ValueType = valueType;
            Values = values;
        }
    }

    public struct TypeProp {
        public readonly PropType Type;
        /// <summary>
        /// Optional and ReadOnly stay nullable, so null is kept apart from an explicit false.
        /// </summary>
        public readonly bool? Optional;
        public readonly bool? ReadOnly;
        public readonly string InheritedFrom;

        public TypeProp(PropType type, bool? optional, bool? readOnly, string inheritedFrom) {
            Type = type;
            Optional = optional;
            ReadOnly = readOnly;
            InheritedFrom = inheritedFrom;
        }
    }
}
