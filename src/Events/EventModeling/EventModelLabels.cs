using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using JasperFx.Descriptors;

namespace JasperFx.Events.EventModeling;

/// <summary>
/// Reads the labels that types, enum members and parameters declare with <c>[EventModelLabel]</c>.
/// </summary>
/// <remarks>
/// Labels are cosmetic, so every lookup returns <c>null</c> rather than throwing when there is no
/// label to be had.
/// </remarks>
public static class EventModelLabels
{
    /// <summary>
    /// The unqualified name of the attribute. Attributes are matched by this name alone, so a
    /// declaration of it in any assembly counts.
    /// </summary>
    public const string AttributeName = "EventModelLabelAttribute";

    /// <summary>
    /// The name of the attribute's named argument that holds the label.
    /// </summary>
    public const string LabelArgument = "Label";

    /// <summary>
    /// The parameter name of the attribute's constructor argument that holds the label.
    /// </summary>
    public const string LabelParameter = "label";

    /// <summary>
    /// The label a type declares, or <c>null</c> when it declares none.
    /// </summary>
    /// <remarks>
    /// The lookup is per type and cached.
    /// </remarks>
    public static string? Of(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        // The box lets a missing label be cached too, so a type that declares none is read only
        // once.
        return _types.GetValue(type, static t => new StrongBox<string?>(read(t))).Value;
    }

    /// <summary>
    /// Keys are held weakly, so a cached entry lives only as long as its Type and never keeps that
    /// type alive.
    /// </summary>
    private static readonly ConditionalWeakTable<Type, StrongBox<string?>> _types = new();
    private static readonly ConditionalWeakTable<Type, StrongBox<IReadOnlyDictionary<string, string>?>> _members = new();

    /// <summary>
    /// The labels an enum's individual members declared, keyed by member name, or <c>null</c> when
    /// the type is not an enum or none of its members declare one.
    /// </summary>
    /// <remarks>
    /// The lookup is per enum type and cached.
    /// </remarks>
    public static IReadOnlyDictionary<string, string>? OfMembers(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);

        // A non-enum returns before the cache is touched, so only enum types take entries.
        if (!type.IsEnum) return null;

        return _members.GetValue(type, static t => new StrongBox<IReadOnlyDictionary<string, string>?>(readMembers(t)))
            .Value;
    }

    /// <summary>
    /// The label a member declares, or <c>null</c> when it declares none. A member that is a type
    /// goes through the cached type lookup.
    /// </summary>
    public static string? Of(MemberInfo member)
    {
        ArgumentNullException.ThrowIfNull(member);

        // Only types are cached. Any other member has its attributes read again on every call.
        return member is Type type ? Of(type) : read(member);
    }

    /// <summary>
    /// The label on a parameter, or <c>null</c> when it declares none or its attributes cannot be
    /// read.
    /// </summary>
    public static string? Of(ParameterInfo parameter)
    {
        ArgumentNullException.ThrowIfNull(parameter);

        try
        {
            return Of(parameter.GetCustomAttributesData());
        }
        catch (Exception)
        {
            // A parameter whose attributes cannot be read is one declaring none of these.
            return null;
        }
    }

    /// <summary>
    /// The first non-blank label carried by a set of attributes, trimmed, or <c>null</c> when there
    /// is none.
    /// </summary>
    public static string? Of(IEnumerable<CustomAttributeData> attributes)
    {
        ArgumentNullException.ThrowIfNull(attributes);

        foreach (var attribute in attributes)
        {
            // Namespace and assembly are ignored and the match is case-sensitive. An attribute
            // whose label is blank falls through to the next matching one.
            if (!string.Equals(attribute.AttributeType.Name, AttributeName, StringComparison.Ordinal)) continue;

            var label = textOf(attribute);
            if (!string.IsNullOrWhiteSpace(label)) return label.Trim();
        }

        return null;
    }

    /// <summary>
    /// The labels a type's public static fields declare, keyed by field name, or <c>null</c> when
    /// none declares one or the fields cannot be read.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2070",
        Justification = "Labels are cosmetic. An enum member the trimmer removed has no name to show either, and one whose attributes were removed shows its code name, as an unlabelled member does."
    )]
    private static IReadOnlyDictionary<string, string>? readMembers(Type type)
    {
        try
        {
            Dictionary<string, string>? members = null;

            // Every public static field of an enum is one of its members. The instance field
            // holding the value is left out by the Static flag.
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var label = read(field);

                // Unlabelled members take no entry, so the result stays null unless at least one
                // member is labelled.
                if (label is null) continue;

                (members ??= new Dictionary<string, string>(StringComparer.Ordinal))[field.Name] = label;
            }

            return members;
        }
        catch (Exception)
        {
            // A failure is cached like an absence of labels, so the enum is not read again.
            return null;
        }
    }

    private static string? read(MemberInfo member)
    {
        try
        {
            return Of(member.GetCustomAttributesData());
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Whether <paramref name="candidate"/> is a better answer than <paramref name="current"/>
    /// for the same scope.
    /// </summary>
    /// <remarks>
    /// A value set by hand always wins and, once held, is never replaced. Otherwise the candidate
    /// must outrank the current value. Equality never outranks, so the first recorded label holds.
    /// </remarks>
    internal static bool WinsOver(EventModelProvenance candidate, EventModelProvenance current)
    {
        // This runs before the Authored checks, so one hand-set value never replaces another.
        if (candidate == current) return false;

        // A value set by hand always wins, and holds once set.
        if (candidate == EventModelProvenance.Authored) return true;
        if (current == EventModelProvenance.Authored) return false;

        // Rank gives Authored -1, the lowest rank. That is why Authored is settled above and not
        // left to Outranks.
        return candidate.Outranks(current);
    }

    /// <summary>
    /// The label wrapped in double quotes.
    /// </summary>
    internal static string Quoted(string label) => "\"" + label + "\"";

    /// <summary>
    /// The text an attribute holds, whichever way it was supplied.
    ///
    /// A constructor argument is read ahead of the named argument.
    /// </summary>
    private static string? textOf(CustomAttributeData attribute)
    {
        var positional = constructorTextOf(attribute);

        // A constructor argument wins even when a named Label is also given.
        if (positional is not null) return positional;

        foreach (var named in attribute.NamedArguments)
        {
            // A named Label whose value is not a string is skipped.
            if (string.Equals(named.MemberName, LabelArgument, StringComparison.Ordinal)
                && named.TypedValue.Value is string text)
                return text;
        }

        return null;
    }

    /// <summary>
    /// The text a string-typed constructor argument holds, or <c>null</c> when there is none.
    ///
    /// The argument for the constructor parameter named <see cref="LabelParameter"/> is taken when
    /// there is one. Otherwise a single string argument is taken, and several string arguments
    /// yield none.
    /// </summary>
    private static string? constructorTextOf(CustomAttributeData attribute)
    {
        var arguments = attribute.ConstructorArguments;

        if (arguments.Count is 0) return null;

        var parameters = attribute.Constructor.GetParameters();

        // The loop is bounded by both lengths. The name match ignores case, so a parameter called
        // "Label" also counts.
        for (var i = 0; i < parameters.Length && i < arguments.Count; i++)
        {
            if (string.Equals(parameters[i].Name, LabelParameter, StringComparison.OrdinalIgnoreCase))
            {
                // A non-string value here yields null, and the single-string rule below is not
                // tried.
                return arguments[i].Value as string;
            }
        }

        // A single string argument is taken as the label, which is the ordinary positional form
        // of the attribute.
        string? single = null;

        foreach (var argument in arguments)
        {
            // Non-string arguments are ignored, so a constructor taking a string and an int still
            // yields the string.
            if (argument.ArgumentType != typeof(string))
                continue;

            if (single is not null)
            {
                // Two string arguments are ambiguous about which one is the label.
                return null;
            }

            // A null string is counted as empty, so a second string argument still reads as
            // ambiguous. Of later drops the empty label as blank.
            single = argument.Value as string ?? string.Empty;
        }

        return single;
    }
}
