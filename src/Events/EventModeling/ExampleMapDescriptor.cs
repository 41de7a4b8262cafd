using System;
using System.Collections.Generic;
using System.Linq;

namespace JasperFx.Events.EventModeling;

/// <summary>
///     A <i>Specification by Example Mapping</i> map derived from a system's
///     example-backed specifications — the rules its examples illustrate, their
///     examples, and the questions still unanswered, aggregated from the individual
///     specifications' own marks.
/// </summary>
public sealed record ExampleMapDescriptor(
    IReadOnlyList<ExampleMapRule> Rules,
    IReadOnlyList<string> SpecificationsWithoutRule,
    IReadOnlyList<string> Questions)
{
    /// <summary>
    ///     At this many rules the system outgrows one map — the split-candidate signal.
    /// </summary>
    public const int SplitCandidateRuleCount = 5;

    /// <summary>
    /// A shared instance with no rules or questions, so IsEmpty is true and IsSplitCandidate is
    /// false.
    /// </summary>
    public static ExampleMapDescriptor Empty { get; } = new(
        Array.Empty<ExampleMapRule>(),
        Array.Empty<string>(),
        Array.Empty<string>());

    /// <summary>Aggregated rules, in first-mark order.</summary>
    public IReadOnlyList<ExampleMapRule> Rules { get; init; } = Rules ?? Array.Empty<ExampleMapRule>();

    /// <summary>Example-backed specifications that named no rule (the unlabelled example pile).</summary>
    public IReadOnlyList<string> SpecificationsWithoutRule { get; init; } = SpecificationsWithoutRule ?? Array.Empty<string>();

    /// <summary>The system's unanswered questions, in first-mark order.</summary>
    public IReadOnlyList<string> Questions { get; init; } = Questions ?? Array.Empty<string>();

    /// <summary>Whether the map has neither rules nor questions.</summary>
    public bool IsEmpty => Rules.Count == 0 && Questions.Count == 0;

    /// <summary>Whether the map has outgrown itself — the split-candidate signal.</summary>
    public bool IsSplitCandidate => Rules.Count >= SplitCandidateRuleCount;

    /// <summary>The rule an example-backed specification belongs to; null if it has none.</summary>
    public ExampleMapRule? RuleOf(string specificationIdentity) => Rules
        .FirstOrDefault(x => x.Specifications.Contains(specificationIdentity, StringComparer.Ordinal));

    /// <inheritdoc />
    public bool Equals(ExampleMapDescriptor? other)
    {
        // Lists compare element by element rather than by reference, Rules through
        // ExampleMapRule's own equality and strings ordinally, so two maps built separately from
        // the same marks are equal.
        return other is not null
            && Rules.SequenceEqual(other.Rules)
            && SpecificationsWithoutRule.SequenceEqual(other.SpecificationsWithoutRule, StringComparer.Ordinal)
            && Questions.SequenceEqual(other.Questions, StringComparer.Ordinal);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Each element is fed in sequence so the hash agrees with Equals: the same contents in the
        // same order give the same hash, while a different order usually does not.
        var hash = new HashCode();
        foreach (var rule in Rules) hash.Add(rule);
        foreach (var spec in SpecificationsWithoutRule) hash.Add(spec, StringComparer.Ordinal);
        foreach (var question in Questions) hash.Add(question, StringComparer.Ordinal);
        return hash.ToHashCode();
    }
}
