/*
 * Supplies System.Text.Json with fixed metadata for the community service's request and response
 * records, so they can be read and written without scanning their shape at run time. Each public
 * type-info property hands out a JsonTypeInfo cached in a private field, obtained on first use
 * from Options. The Create_ methods build that metadata for a given options instance, either from
 * a converter the options supply or from tables of property accessors and constructor parameters.
 * Records are read only through their parameterized constructors. Writing can bypass the tables
 * through a SerializeHandler that emits fields in a fixed order.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System;
using System.Collections.Generic;
using global::CyroLia.Community;

#nullable enable annotations
#nullable disable warnings

// Suppress warnings about [Obsolete] member usage in generated code.
#pragma warning disable CS0612, CS0618

namespace CyroLia.Services
{
    /// <summary>
    /// Source-generated System.Text.Json context for the community service.
    ///
    /// Every type the service serializes or deserializes is listed here, so
    /// the source generator can emit typed metadata and serializers for them.
    /// Names are written in camel case and matched case-insensitively.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.42308")]
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, PropertyNameCaseInsensitive = true)]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.RegisterMember))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.LoginMember))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.MemberToken))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.MemberProfile))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Services.MemberSession))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.MemberServiceStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.ApiError))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.SubmitHymn))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.SubmitSuggestion))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.ReviewDecision))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.EditPublishedHymn))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyroLia.Community.DeletePublishedHymn))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::CyroLia.Community.PublishedHymn>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::CyroLia.Community.SubmissionView>))]
    public partial class MemberJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        // Backing caches for the type-info properties. Each stays null until its property is first
        // read, and after that the same instance is returned.
        private JsonTypeInfo<bool> _Boolean;
        private JsonTypeInfo<global::CyroLia.Community.ApiError> _ApiError;
        private JsonTypeInfo<global::CyroLia.Community.DeletePublishedHymn> _DeletePublishedHymn;
        private JsonTypeInfo<global::CyroLia.Community.EditPublishedHymn> _EditPublishedHymn;
        // HymnProposal is not among the listed root types, but it is needed because
        // EditPublishedHymn.Hymn has that type and its handler writes it as a nested object.
        private JsonTypeInfo<global::CyroLia.Community.HymnProposal> _HymnProposal;
        private JsonTypeInfo<global::CyroLia.Community.LoginMember> _LoginMember;
        private JsonTypeInfo<global::CyroLia.Community.MemberProfile> _MemberProfile;
        private JsonTypeInfo<global::CyroLia.Community.MemberServiceStatus> _MemberServiceStatus;
        private JsonTypeInfo<global::CyroLia.Community.MemberToken> _MemberToken;
        private JsonTypeInfo<global::CyroLia.Community.PublishedHymn> _PublishedHymn;
        private JsonTypeInfo<global::CyroLia.Community.RegisterMember> _RegisterMember;
        private JsonTypeInfo<global::CyroLia.Community.ReviewDecision> _ReviewDecision;
        private JsonTypeInfo<global::CyroLia.Community.SubmissionView> _SubmissionView;
        private JsonTypeInfo<global::CyroLia.Community.SubmitHymn> _SubmitHymn;
        private JsonTypeInfo<global::CyroLia.Community.SubmitSuggestion> _SubmitSuggestion;
        private JsonTypeInfo<global::CyroLia.Community.Suggestion> _Suggestion;
        private JsonTypeInfo<global::CyroLia.Services.MemberSession> _MemberSession;
        private JsonTypeInfo<global::System.Collections.Generic.List<global::CyroLia.Community.PublishedHymn>> _ListPublishedHymn;
        private JsonTypeInfo<global::System.Collections.Generic.List<global::CyroLia.Community.SubmissionView>> _ListSubmissionView;
        private JsonTypeInfo<global::System.DateTime> _DateTime;
        private JsonTypeInfo<int> _Int32;
        private JsonTypeInfo<int?> _NullableInt32;
        private JsonTypeInfo<string> _String;

        // Used by the attribute-provider factories so that the reflection lookups also find
        // non-public instance constructors and properties. They are evaluated only when attribute
        // data is asked for, not during normal reads and writes.
        private const global::System.Reflection.BindingFlags InstanceMemberBindingFlags = global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic;

        /// <summary>
        /// The JsonTypeInfo for <see cref="bool"/>.
        /// </summary>
        public JsonTypeInfo<bool> Boolean
        {
            // The ??= caches whatever Options resolves for bool. The cast is needed because
            // GetTypeInfo returns the non-generic JsonTypeInfo.
            get => _Boolean ??= (JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool));
        }

        // Builds bool metadata for the given options. A bool is a JSON primitive, so no property
        // or constructor tables are involved.
        private JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
        {
            // If the helper yields type info for a converter taken from the options, that result
            // is used unchanged and the built-in path below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
            {
                // Otherwise the library's own BooleanConverter is wrapped as value metadata.
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
            }
            // Stamping this context as the originating resolver is done on both branches, so
            // metadata from a runtime converter is marked the same way.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// The JsonTypeInfo for <see cref="global::CyroLia.Community.ApiError"/>.
        /// </summary>
        public JsonTypeInfo<global::CyroLia.Community.ApiError> ApiError
        {
            // The same lazy pattern as Boolean. The cached value is whatever Options.GetTypeInfo
            // returns the first time, including metadata built around a custom converter.
            get => _ApiError ??= (JsonTypeInfo<global::CyroLia.Community.ApiError>)Options.GetTypeInfo(typeof(global::CyroLia.Community.ApiError));
        }

        // Describes ApiError as an object that can only be created through its two-string
        // constructor.
        private JsonTypeInfo<global::CyroLia.Community.ApiError> Create_ApiError(JsonSerializerOptions options)
        {
            // A converter supplied by the options takes precedence over the object description
            // built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyroLia.Community.ApiError>(options, out JsonTypeInfo<global::CyroLia.Community.ApiError> jsonTypeInfo))
            {
                // ObjectCreator is null, so there is no parameterless path. Reading collects the
                // constructor arguments into an array in parameter-position order and then calls
                // the creator, where args[0] becomes Error and args[1] becomes Code. The property
                // initializer lambda ignores its own argument and captures the options passed to
                // this method.
                JsonObjectInfoValues<global::CyroLia.Community.ApiError> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CyroLia.Community.ApiError((string)args[0], (string)args[1]),
                    PropertyMetadataInitializer = _ => ApiErrorPropInit(options),
                    ConstructorParameterMetadataInitializer = ApiErrorCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::CyroLia.Community.ApiError).GetConstructor(InstanceMemberBindingFlags, binder: null, new global::System.Type[] {typeof(string), typeof(string)}, modifiers: null),
                    SerializeHandler = ApiErrorSerializeHandler
                };

                // NumberHandling null leaves number handling to the options rather than setting it
                // per type.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyroLia.Community.ApiError>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        // Returns one JsonPropertyInfo per serialized property, in the same order the tables list
        // them: Error first, then Code.
        private static JsonPropertyInfo[] ApiErrorPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];
            // The entries are boxed into an object array and then cast back individually, because
            // each entry is generic over its own property type.
            var values = new object[2] { new JsonPropertyInfoValues<string>
            {
                // PropertyName keeps the C# name and JsonPropertyName is null, so the JSON key
                // comes from the context's camel-case policy: "Error" becomes "error". The setter
                // throws InvalidOperationException if invoked, because the init-only values reach
                // the object through the constructor instead.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyroLia.Community.ApiError),
                Converter = null,
                Getter = static obj => ((global::CyroLia.Community.ApiError)obj).Error,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Error",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyroLia.Community.ApiError).GetProperty("Error", InstanceMemberBindingFlags, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            }
            , new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyroLia.Community.ApiError),
                Converter = null,
                Getter = static obj => ((global::CyroLia.Community.ApiError)obj).Code,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Code",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyroLia.Community.ApiError).GetProperty("Code", InstanceMemberBindingFlags, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            }
            };
            // Error is marked non-nullable for both get and set, while Code keeps the default. The
            // difference only has an effect when the options enforce nullable annotations.
            var info0 = JsonMetadataServices.CreatePropertyInfo<string>(options, (JsonPropertyInfoValues<string>)values[0]);
            info0.IsGetNullable = false;
            info0.IsSetNullable = false;
            properties[0] = info0;
            // Code needs no flag adjustment, so it is created and stored directly.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, (JsonPropertyInfoValues<string>)values[1]);

            return properties;
        }

        // This is the direct write path: it emits the object with the writer calls alone, without
        // consulting the property tables.
        private void ApiErrorSerializeHandler(Utf8JsonWriter writer, global::CyroLia.Community.ApiError? value)
        {
            // A null record becomes the JSON literal null rather than an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Fields are written in a fixed order, error then code, regardless of the order in
            // which they were read.
            writer.WriteStartObject();
            // WriteString writes a JSON null when the string is null, so a null Code still
            // produces its key rather than being omitted here.
            writer.WriteString(PropName_error, value.Error);
            writer.WriteString(PropName_code, value.Code);
            writer.WriteEndObject();
        }

        // Describes the constructor parameters that reading matches against the incoming JSON.
        // Matching is case-insensitive per the context options, so the key "error" binds to Error.
        private static JsonParameterInfoValues[] ApiErrorCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // Error has no default, while Code defaults to null. For example, {"error":"x"}
                // with no code key produces new ApiError("x", null).
                Name = "Error",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Code",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// The JsonTypeInfo for <see cref="global::CyroLia.Community.DeletePublishedHymn"/>.
        /// </summary>
        public JsonTypeInfo<global::CyroLia.Community.DeletePublishedHymn> DeletePublishedHymn
        {
            // This getter caches the result of Options.GetTypeInfo in the same way as the other
            // type-info properties.
            get => _DeletePublishedHymn ??= (JsonTypeInfo<global::CyroLia.Community.DeletePublishedHymn>)Options.GetTypeInfo(typeof(global::CyroLia.Community.DeletePublishedHymn));
        }

        // DeletePublishedHymn carries only concurrency data: the hash and revision the caller
        // expects the hymn to have.
        private JsonTypeInfo<global::CyroLia.Community.DeletePublishedHymn> Create_DeletePublishedHymn(JsonSerializerOptions options)
        {
            // As with the other records, a converter supplied by the options replaces the object
            // description below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyroLia.Community.DeletePublishedHymn>(options, out JsonTypeInfo<global::CyroLia.Community.DeletePublishedHymn> jsonTypeInfo))
            {
                // The creator casts args[1] to int. This works because the argument array is
                // filled in parameter order, with a boxed int for ExpectedRevision.
                JsonObjectInfoValues<global::CyroLia.Community.DeletePublishedHymn> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CyroLia.Community.DeletePublishedHymn((string)args[0], (int)args[1]),
                    PropertyMetadataInitializer = _ => DeletePublishedHymnPropInit(options),
                    ConstructorParameterMetadataInitializer = DeletePublishedHymnCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::CyroLia.Community.DeletePublishedHymn).GetConstructor(InstanceMemberBindingFlags, binder: null, new global::System.Type[] {typeof(string), typeof(int)}, modifiers: null),
                    SerializeHandler = DeletePublishedHymnSerializeHandler
                };

                // The record has no parameterless constructor, so reading goes through the
                // parameterized creator above.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyroLia.Community.DeletePublishedHymn>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        // Returns two entries: the string ExpectedHash and the int ExpectedRevision.
        private static JsonPropertyInfo[] DeletePublishedHymnPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];
            // The second entry is typed JsonPropertyInfoValues<int>, so the revision is read and
            // written as a JSON number.
            var values = new object[2] { new JsonPropertyInfoValues<string>
            {
                // The setter throws if invoked; the values are supplied through the constructor
                // during reading.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyroLia.Community.DeletePublishedHymn),
                Converter = null,
                Getter = static obj => ((global::CyroLia.Community.DeletePublishedHymn)obj).ExpectedHash,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ExpectedHash",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyroLia.Community.DeletePublishedHymn).GetProperty("ExpectedHash", InstanceMemberBindingFlags, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            }
            , new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyroLia.Community.DeletePublishedHymn),
                Converter = null,
                Getter = static obj => ((global::CyroLia.Community.DeletePublishedHymn)obj).ExpectedRevision,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ExpectedRevision",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyroLia.Community.DeletePublishedHymn).GetProperty("ExpectedRevision", InstanceMemberBindingFlags, binder: null, typeof(int), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            }
            };
            // Only the hash gets explicit non-null flags. An int cannot be null, so the revision
            // needs none.
            var info0 = JsonMetadataServices.CreatePropertyInfo<string>(options, (JsonPropertyInfoValues<string>)values[0]);
            info0.IsGetNullable = false;
            info0.IsSetNullable = false;
            properties[0] = info0;
            // The cast must match the generic type used when the entry was built; a mismatch would
            // throw at run time.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<int>(options, (JsonPropertyInfoValues<int>)values[1]);

            return properties;
        }

        // Writes the hash as a string and the revision as a number in a fixed order; a null record
        // becomes JSON null.
        private void DeletePublishedHymnSerializeHandler(Utf8JsonWriter writer, global::CyroLia.Community.DeletePublishedHymn? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // If ExpectedHash is null, the writer emits a JSON null for it.
            writer.WriteString(PropName_expectedHash, value.ExpectedHash);
            // WriteNumber emits the int without quotes; for example, a revision of 3 is written as
            // 3, not "3".
            writer.WriteNumber(PropName_expectedRevision, value.ExpectedRevision);
            writer.WriteEndObject();
        }

        // Parameter descriptions for the (string, int) constructor, listed in the same positions
        // the creator indexes.
        private static JsonParameterInfoValues[] DeletePublishedHymnCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // The hash has no default. The revision defaults to 0, so {"expectedHash":"h"}
                // yields new DeletePublishedHymn("h", 0).
                Name = "ExpectedHash",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "ExpectedRevision",
                ParameterType = typeof(int),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = 0,
                IsNullable = false,
            },
        };

        /// <summary>
        /// The JsonTypeInfo for <see cref="global::CyroLia.Community.EditPublishedHymn"/>.
        /// </summary>
        public JsonTypeInfo<global::CyroLia.Community.EditPublishedHymn> EditPublishedHymn
        {
            // This getter caches its type info lazily, following the same ??= pattern as the other
            // properties.
            get => _EditPublishedHymn ??= (JsonTypeInfo<global::CyroLia.Community.EditPublishedHymn>)Options.GetTypeInfo(typeof(global::CyroLia.Community.EditPublishedHymn));
        }

        // EditPublishedHymn pairs the expected hash and revision with the replacement hymn
        // content.
        private JsonTypeInfo<global::CyroLia.Community.EditPublishedHymn> Create_EditPublishedHymn(JsonSerializerOptions options)
        {
            // A converter taken from the options wins over the object description below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyroLia.Community.EditPublishedHymn>(options, out JsonTypeInfo<global::CyroLia.Community.EditPublishedHymn> jsonTypeInfo))
            {
                // The creator takes three arguments in constructor order: args[0] is the hash,
                // args[1] is the HymnProposal, and args[2] is the revision. Reordering the
                // parameters would require changing these indexes and the parameter table
                // together.
                JsonObjectInfoValues<global::CyroLia.Community.EditPublishedHymn> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CyroLia.Community.EditPublishedHymn((string)args[0], (global::CyroLia.Community.HymnProposal)args[1], (int)args[2]),
                    PropertyMetadataInitializer = _ => EditPublishedHymnPropInit(options),
                    ConstructorParameterMetadataInitializer = EditPublishedHymnCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::CyroLia.Community.EditPublishedHymn).GetConstructor(InstanceMemberBindingFlags, binder: null, new global::System.Type[] {typeof(string), typeof(global::CyroLia.Community.HymnProposal), typeof(int)}, modifiers: null),
                    SerializeHandler = EditPublishedHymnSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyroLia.Community.EditPublishedHymn>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        // Returns three entries in this order: ExpectedHash, Hymn and ExpectedRevision.
        private static JsonPropertyInfo[] EditPublishedHymnPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];
            // The array length of 3 must match the number of entries below and the size of the
            // properties array.
            var values = new object[3] { new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyroLia.Community.EditPublishedHymn),
                Converter = null,
                Getter = static obj => ((global::CyroLia.Community.EditPublishedHymn)obj).ExpectedHash,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ExpectedHash",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyroLia.Community.EditPublishedHymn).GetProperty("ExpectedHash", InstanceMemberBindingFlags, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            }
            , new JsonPropertyInfoValues<global::CyroLia.Community.HymnProposal>
            {
                // Converter is null, so Hymn is handled with HymnProposal's own metadata from the
                // options instead of a converter attached to this property.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyroLia.Community.EditPublishedHymn),
                Converter = null,
                Getter = static obj => ((global::CyroLia.Community.EditPublishedHymn)obj).Hymn,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Hymn",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyroLia.Community.EditPublishedHymn).GetProperty("Hymn", InstanceMemberBindingFlags, binder: null, typeof(global::CyroLia.Community.HymnProposal), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            }
            , new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyroLia.Community.EditPublishedHymn),
                Converter = null,
                Getter = static obj => ((global::CyroLia.Community.EditPublishedHymn)obj).ExpectedRevision,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ExpectedRevision",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyroLia.Community.EditPublishedHymn).GetProperty("ExpectedRevision", InstanceMemberBindingFlags, binder: null, typeof(int), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            }
            };
            // The hash gets explicit non-null flags, as in the other records.
            var info0 = JsonMetadataServices.CreatePropertyInfo<string>(options, (JsonPropertyInfoValues<string>)values[0]);
            info0.IsGetNullable = false;
            info0.IsSetNullable = false;
            properties[0] = info0;
            // Hymn is also marked non-nullable for get and set. Under options that enforce
            // nullable annotations, a null hymn is therefore rejected.
            var info1 = JsonMetadataServices.CreatePropertyInfo<global::CyroLia.Community.HymnProposal>(options, (JsonPropertyInfoValues<global::CyroLia.Community.HymnProposal>)values[1]);
            info1.IsGetNullable = false;
            info1.IsSetNullable = false;
            properties[1] = info1;
            // The int revision is stored directly because it needs no nullability flags.
            properties[2] = JsonMetadataServices.CreatePropertyInfo<int>(options, (JsonPropertyInfoValues<int>)values[2]);

            return properties;
        }

        // Writes the hash, the nested hymn and the revision in that order; a null record becomes
        // JSON null.
        private void EditPublishedHymnSerializeHandler(Utf8JsonWriter writer, global::CyroLia.Community.EditPublishedHymn? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_expectedHash, value.ExpectedHash);
            // WritePropertyName writes only the key; the value that follows must be supplied by
            // the next call.
            writer.WritePropertyName(PropName_hymn);
            // HymnProposalSerializeHandler writes the hymn's value directly after the key. Writing
            // nothing here would leave the JSON malformed.
            HymnProposalSerializeHandler(writer, value.Hymn);
            // The revision comes after the nested object, so the writer must be back at the outer
            // object's level when this call runs.
            writer.WriteNumber(PropName_expectedRevision, value.ExpectedRevision);
            writer.WriteEndObject();
        }
    }
}
