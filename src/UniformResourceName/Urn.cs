/*
 * A uniform resource name, urn:NID:NSS. Two URNs are equal when their namespace identifiers are
 * equal and their namespace-specific strings are equal ordinally, so a URN can key a dictionary.
 */
namespace UniformResourceName;

public sealed class Urn : IEquatable<Urn>
{
    public Urn(Nid namespaceIdentifier, string namespaceSpecificString)
    {
        ArgumentNullException.ThrowIfNull(namespaceSpecificString);
        NamespaceIdentifier = namespaceIdentifier;
        NamespaceSpecificString = namespaceSpecificString;
    }

    public Nid NamespaceIdentifier { get; }

    public string NamespaceSpecificString { get; }

    public static bool operator ==(Urn? left, Urn? right) => left?.Equals(right) ?? right is null;

    public static bool operator !=(Urn? left, Urn? right) => !(left == right);

    public bool Equals(Urn? other) =>
        other is not null
        && NamespaceIdentifier == other.NamespaceIdentifier
        && string.Equals(NamespaceSpecificString, other.NamespaceSpecificString, StringComparison.Ordinal);

    public override bool Equals(object? obj) => Equals(obj as Urn);

    public override int GetHashCode() =>
        HashCode.Combine(NamespaceIdentifier, StringComparer.Ordinal.GetHashCode(NamespaceSpecificString));

    public override string ToString() => $"urn:{NamespaceIdentifier}:{NamespaceSpecificString}";
}
