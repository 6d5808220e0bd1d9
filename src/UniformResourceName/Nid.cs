/*
 * The namespace identifier of a URN, the part after "urn:". As in RFC 8141, two identifiers are
 * equal when they differ only in letter case. The default value is the empty identifier.
 */
namespace UniformResourceName;

public readonly struct Nid : IEquatable<Nid>
{
    private readonly string? _value;

    public Nid(string value) => _value = value;

    public string Value => _value ?? string.Empty;

    public bool IsEmpty => Value.Length == 0;

    public static bool operator ==(Nid left, Nid right) => left.Equals(right);

    public static bool operator !=(Nid left, Nid right) => !left.Equals(right);

    public bool Equals(Nid other) => string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object? obj) => obj is Nid other && Equals(other);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);

    public override string ToString() => Value;
}
