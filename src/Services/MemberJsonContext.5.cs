using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CyroLia.Services;

[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, PropertyNameCaseInsensitive = true)]
[JsonSerializable(typeof(Community.RegisterMember))]
[JsonSerializable(typeof(Community.LoginMember))]
[JsonSerializable(typeof(Community.MemberToken))]
[JsonSerializable(typeof(Community.MemberProfile))]
[JsonSerializable(typeof(MemberSession))]
[JsonSerializable(typeof(Community.MemberServiceStatus))]
[JsonSerializable(typeof(Community.ApiError))]
[JsonSerializable(typeof(Community.SubmitHymn))]
[JsonSerializable(typeof(Community.SubmitSuggestion))]
[JsonSerializable(typeof(Community.ReviewDecision))]
[JsonSerializable(typeof(Community.EditPublishedHymn))]
[JsonSerializable(typeof(Community.DeletePublishedHymn))]
[JsonSerializable(typeof(List<Community.PublishedHymn>))]
[JsonSerializable(typeof(List<Community.SubmissionView>))]
public partial class MemberJsonContext : JsonSerializerContext
{
}
