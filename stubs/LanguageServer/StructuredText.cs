/* Stand-in for the language server: the little it knows of Structured Text. It splits a text into
 * words (skipping comments and string literals), tells keywords from identifiers, completes the
 * word before a position, and encodes the words as semantic tokens in the protocol's relative form.
 */
namespace LanguageServerStandIn;

internal sealed record Word(string Text, int Line, int Character, int Offset, bool IsKeyword);

internal static class StructuredText
{
    /// <summary>The legend: token type 0 is a keyword, 1 an identifier.</summary>
    public static readonly string[] TokenTypes = ["keyword", "variable"];

    private static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "PROGRAM", "END_PROGRAM", "FUNCTION", "END_FUNCTION", "FUNCTION_BLOCK", "END_FUNCTION_BLOCK",
        "VAR", "VAR_INPUT", "VAR_OUTPUT", "VAR_IN_OUT", "VAR_GLOBAL", "VAR_TEMP", "CONSTANT", "END_VAR",
        "IF", "THEN", "ELSIF", "ELSE", "END_IF", "CASE", "OF", "END_CASE", "FOR", "TO", "BY", "DO", "END_FOR",
        "WHILE", "END_WHILE", "REPEAT", "UNTIL", "END_REPEAT", "EXIT", "RETURN", "AND", "OR", "XOR", "NOT", "MOD",
        "TRUE", "FALSE", "BOOL", "BYTE", "WORD", "DWORD", "SINT", "INT", "DINT", "LINT", "USINT", "UINT", "UDINT",
        "ULINT", "REAL", "LREAL", "TIME", "DATE", "STRING", "ARRAY", "STRUCT", "END_STRUCT", "TYPE", "END_TYPE"
    };

    /// <summary>The offset of a line and character, the character counted on from the line's start and kept inside the text.</summary>
    public static int Offset(string text, int line, int character)
    {
        var offset = 0;
        for (var current = 0; current < line && offset < text.Length; current++)
        {
            var end = text.IndexOf('\n', offset);
            offset = end < 0 ? text.Length : end + 1;
        }

        return Math.Clamp(offset + character, 0, text.Length);
    }

    /// <summary>The keywords and the text's identifiers that start with the word ending at the offset, other than that word itself.</summary>
    public static IEnumerable<Word> Complete(string text, int offset)
    {
        var start = offset;
        while (start > 0 && IsWordCharacter(text[start - 1]))
        {
            start--;
        }

        var prefix = text[start..offset];
        var identifiers = Words(text)
            .Where(word => !word.IsKeyword && word.Offset != start)
            .DistinctBy(word => word.Text.ToUpperInvariant());
        var keywords = Keywords.Order().Select(keyword => new Word(keyword, 0, 0, -1, true));
        return identifiers.Concat(keywords)
            .Where(word => word.Text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                           && !word.Text.Equals(prefix, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Five numbers a word: line and start relative to the word before, length, token type, no modifiers.</summary>
    public static IEnumerable<int> SemanticTokens(string text)
    {
        var line = 0;
        var character = 0;
        foreach (var word in Words(text))
        {
            yield return word.Line - line;
            yield return word.Line == line ? word.Character - character : word.Character;
            yield return word.Text.Length;
            yield return word.IsKeyword ? 0 : 1;
            yield return 0;
            (line, character) = (word.Line, word.Character);
        }
    }

    public static IEnumerable<Word> Words(string text)
    {
        var line = 0;
        var lineStart = 0;
        var index = 0;
        while (index < text.Length)
        {
            var current = text[index];
            if (current == '\n')
            {
                line++;
                lineStart = ++index;
            }
            else if (current == '(' && At(text, index + 1, '*') || current == '/' && At(text, index + 1, '/'))
            {
                var end = current == '(' ? text.IndexOf("*)", index + 2, StringComparison.Ordinal) : text.IndexOf('\n', index);
                end = end < 0 ? text.Length : current == '(' ? end + 2 : end;
                for (; index < end; index++)
                {
                    if (text[index] == '\n')
                    {
                        line++;
                        lineStart = index + 1;
                    }
                }
            }
            else if (current is '\'' or '"')
            {
                var end = text.IndexOf(current, index + 1);
                index = end < 0 ? text.Length : end + 1;
            }
            else if (char.IsLetter(current) || current == '_')
            {
                var start = index;
                while (index < text.Length && IsWordCharacter(text[index]))
                {
                    index++;
                }

                var word = text[start..index];
                yield return new Word(word, line, start - lineStart, start, Keywords.Contains(word));
            }
            else
            {
                index++;
            }
        }
    }

    private static bool At(string text, int index, char expected) => index < text.Length && text[index] == expected;

    private static bool IsWordCharacter(char character) => char.IsLetterOrDigit(character) || character == '_';
}
