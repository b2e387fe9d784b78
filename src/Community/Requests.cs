namespace CyroLia.Community;

/// <summary>Proposta nueva.</summary>
public sealed record SubmitHymn(string RequestId, HymnProposal Hymn);

/// <summary>Sugerencia sobre himno publicado.</summary>
public sealed record SubmitSuggestion(string RequestId, Suggestion Suggestion);

/// <summary>
/// Decisión del equipo editorial. Las aprobaciones rápidas (botones) mandan
/// sólo Decision/Note; las que arman el cuerpo en la app, ApprovedLyrics.
/// </summary>
public sealed record ReviewDecision(
    string Decision,
    string Note,
    string? ApprovedLyrics = null,
    HymnProposal? ApprovedHymn = null);

/// <summary>Edición de un himno publicado por administradora.</summary>
public sealed record EditPublishedHymn(
    string ExpectedHash,
    HymnProposal Hymn,
    int ExpectedRevision = 0);

/// <summary>
/// Baja lógica de un himno publicado. El servidor conserva el último hymn en
/// el registro (tombstone) y revisión monotónica, para que un cliente
/// atrasado no lo resucite con su snapshot.
/// </summary>
public sealed record DeletePublishedHymn(
    string ExpectedHash,
    int ExpectedRevision = 0);

/// <summary>
/// Vista para el buzón: un elemento, un estado, todo lo que la admin necesita
/// para decidir sin adivinar.
/// </summary>
public sealed record SubmissionView(
    string Id,
    string Kind,                 // "proposal" | "suggestion"
    string Status,
    string? Title,
    DateTime CreatedUtc,
    string? ReviewNote,
    HymnProposal? Hymn,          // sólo propuestas
    Suggestion? Suggestion,      // sólo sugerencias
    HymnProposal? TargetHymn);   // sugerencia sobre publicado

/// <summary>
/// Catálogo PUBLICO para clientes. TextHash es hash SHA-256 del TEXTO del
/// himno (title/lyrics/number/tag/english/conductangel), NO de Hymn (que lleva
/// submitter y fechas y debe poder cambiar sin romper la reconciliacion).
/// RestorationRevision > 0 solo en la entrada sintetica de restauracion.
/// </summary>
public sealed record PublishedHymn(
    string Key,
    int Revision,
    bool Deleted,
    string? TextHash,
    HymnProposal Hymn,
    int RestorationRevision = 0);
