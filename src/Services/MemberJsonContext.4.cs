using System.Collections.Generic;
using System.Text.Json.Serialization;
using CyroLia.Community;

namespace CyroLia.Services;

/// <summary>
/// Source-generated System.Text.Json context for the community service.
///
/// Every type the service serializes or deserializes is listed here, so
/// the source generator can emit typed metadata and serializers for them.
/// Names are written in camel case and matched case-insensitively.
/// </summary>
[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(RegisterMember))]
[JsonSerializable(typeof(LoginMember))]
[JsonSerializable(typeof(MemberToken))]
[JsonSerializable(typeof(MemberProfile))]
[JsonSerializable(typeof(MemberSession))]
[JsonSerializable(typeof(MemberServiceStatus))]
[JsonSerializable(typeof(ApiError))]
[JsonSerializable(typeof(SubmitHymn))]
[JsonSerializable(typeof(SubmitSuggestion))]
[JsonSerializable(typeof(ReviewDecision))]
[JsonSerializable(typeof(EditPublishedHymn))]
[JsonSerializable(typeof(DeletePublishedHymn))]
[JsonSerializable(typeof(List<PublishedHymn>))]
[JsonSerializable(typeof(List<SubmissionView>))]
public partial class MemberJsonContext : JsonSerializerContext
{
}
