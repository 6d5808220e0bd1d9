/* Stand-in for the language server. Reads JSON-RPC messages framed with "Content-Length" headers
 * from standard input and answers on standard output: initialize (completion trigger characters and
 * the semantic-tokens legend), the open documents' text (didOpen, didChange, didClose), completion
 * with the document's keywords and identifiers that start with the word at the position, and
 * semantic tokens for the keywords and identifiers of the text. "--log <file>" appends every
 * message to that file. It ends at the end of its input or on "exit".
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using LanguageServerStandIn;

var logPath = args.SkipWhile(argument => argument != "--log").Skip(1).FirstOrDefault();
var documents = new Dictionary<string, string>();
var input = Console.OpenStandardInput();
var output = Console.OpenStandardOutput();

while (ReadMessage(input) is { } message)
{
    Log("<- " + message.ToJsonString());
    var id = message["id"];
    var parameters = message["params"];
    // A request whose method is not listed here gets no reply in this stub, whereas the Language
    // Server Protocol expects every request to be answered, if only with a MethodNotFound error.
    switch ((string?)message["method"])
    {
        case "initialize":
            Answer(id, new JsonObject
            {
                ["capabilities"] = new JsonObject
                {
                    ["textDocumentSync"] = 1,
                    ["completionProvider"] = new JsonObject { ["triggerCharacters"] = new JsonArray(".") },
                    ["semanticTokensProvider"] = new JsonObject
                    {
                        ["legend"] = new JsonObject
                        {
                            ["tokenTypes"] = new JsonArray(StructuredText.TokenTypes.Select(type => (JsonNode)type!).ToArray()),
                            ["tokenModifiers"] = new JsonArray()
                        },
                        ["full"] = true
                    }
                },
                ["serverInfo"] = new JsonObject { ["name"] = "language server stand-in", ["version"] = "0.1" }
            });
            break;
        case "textDocument/didOpen":
            documents[(string)parameters!["textDocument"]!["uri"]!] = (string?)parameters["textDocument"]!["text"] ?? "";
            break;
        case "textDocument/didChange":
            documents[(string)parameters!["textDocument"]!["uri"]!] =
                (string?)parameters["contentChanges"]!.AsArray().LastOrDefault()?["text"] ?? "";
            break;
        case "textDocument/didClose":
            documents.Remove((string)parameters!["textDocument"]!["uri"]!);
            break;
        case "textDocument/completion":
            var text = documents.GetValueOrDefault((string)parameters!["textDocument"]!["uri"]!) ?? "";
            var position = parameters["position"]!;
            var offset = StructuredText.Offset(text, (int)position["line"]!, (int)position["character"]!);
            Answer(id, new JsonObject
            {
                ["isIncomplete"] = false,
                ["items"] = new JsonArray(StructuredText.Complete(text, offset)
                    .Select(word => (JsonNode)new JsonObject
                    {
                        ["label"] = word.Text,
                        ["kind"] = word.IsKeyword ? 14 : 6,
                        ["detail"] = word.IsKeyword ? "keyword" : "identifier",
                        ["insertText"] = word.Text
                    }).ToArray())
            });
            break;
        case "textDocument/semanticTokens/full":
            var tokens = StructuredText.SemanticTokens(
                documents.GetValueOrDefault((string)parameters!["textDocument"]!["uri"]!) ?? "");
            Answer(id, new JsonObject { ["data"] = new JsonArray(tokens.Select(value => (JsonNode)value!).ToArray()) });
            break;
        case "shutdown":
            Answer(id, null);
            break;
        // This stub ends on exit whether or not shutdown came first and always returns normally,
        // whereas the protocol has a server exit with code 1 when no shutdown request preceded
        // exit.
        case "exit":
            return;
    }
}

void Answer(JsonNode? id, JsonNode? result)
{
    var body = new JsonObject { ["jsonrpc"] = "2.0", ["id"] = id?.DeepClone(), ["result"] = result }.ToJsonString();
    Log("-> " + body);
    var bytes = Encoding.UTF8.GetBytes(body);
    output.Write(Encoding.ASCII.GetBytes($"Content-Length: {bytes.Length}\r\n\r\n"));
    output.Write(bytes);
    output.Flush();
}

void Log(string line)
{
    if (logPath is not null)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logPath))!);
        File.AppendAllText(logPath, line + Environment.NewLine);
    }
}

static JsonNode? ReadMessage(Stream stream)
{
    var length = -1;
    string? line;
    while ((line = ReadLine(stream)) is not null)
    {
        if (line.Length == 0 && length >= 0)
        {
            var body = new byte[length];
            stream.ReadExactly(body);
            return JsonNode.Parse(body);
        }

        var parts = line.Split(':', 2);
        if (parts.Length == 2 && parts[0].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
        {
            length = int.Parse(parts[1].Trim());
        }
    }

    return null;
}

static string? ReadLine(Stream stream)
{
    var line = new StringBuilder();
    int next;
    while ((next = stream.ReadByte()) >= 0)
    {
        if (next == '\n')
        {
            return line.ToString().TrimEnd('\r');
        }

        line.Append((char)next);
    }

    return null;
}
