using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using CyroLia.Community;

namespace CyroLia.Services;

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
public partial class MemberJsonContext : JsonSerializerContext;
