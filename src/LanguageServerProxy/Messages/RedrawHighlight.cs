/* The decoded highlight tokens of a document, sent to its editor. */
using System.Collections.Immutable;

namespace LanguageServerProxy.Messages;

public sealed record RedrawHighlight(ImmutableArray<SemanticToken> Tokens);
