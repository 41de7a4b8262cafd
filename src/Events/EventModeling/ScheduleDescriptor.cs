using System;

namespace JasperFx.Events.EventModeling;

/// <summary>
///     How a specification's &quot;When the schedule runs&quot; given action fires (or a
///     post-event processing rule's job runs): on an interval, on a cron expression, or by
///     a named schedule.
/// </summary>
public sealed record ScheduleDescriptor
{
    /// <summary>Builds a schedule of the given kind; only the member matching the kind is set.</summary>
    public ScheduleDescriptor(ScheduleKind Kind, TimeSpan? Every = null, string? Cron = null, string? Name = null)
    {
        // The constructor stores its arguments as given; the non-empty and positive checks live
        // only in the factory methods below.
        this.Kind = Kind;
        this.Every = Every;
        this.Cron = Cron;
        this.Name = Name;
    }

    /// <summary>The kind of schedule.</summary>
    public ScheduleKind Kind { get; init; }

    /// <summary>The interval, for an interval schedule. Null for the other kinds.</summary>
    public TimeSpan? Every { get; init; }

    /// <summary>The cron expression, for a cron schedule. Null for the other kinds.</summary>
    public string? Cron { get; init; }

    /// <summary>The registered schedule name, for a named schedule. Null for the other kinds.</summary>
    public string? Name { get; init; }

    /// <summary>An interval schedule.</summary>
    public static ScheduleDescriptor EveryInterval(TimeSpan interval)
    {
        // Zero is rejected along with negative values, so an interval schedule always carries a
        // positive Every.
        if (interval <= TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(interval), interval, "A schedule's interval has to be positive");
        }

        return new ScheduleDescriptor(ScheduleKind.Interval, Every: interval);
    }

    /// <summary>A cron schedule.</summary>
    public static ScheduleDescriptor OnCron(string expression)
    {
        // Null, empty and whitespace-only expressions are all rejected before the trim below.
        if (string.IsNullOrWhiteSpace(expression))
        {
            throw new ArgumentException("A cron schedule needs an expression", nameof(expression));
        }

        // The expression is stored trimmed, so "  0 * * * * " is kept as "0 * * * *" and prints as
        // "cron 0 * * * *".
        return new ScheduleDescriptor(ScheduleKind.Cron, Cron: expression.Trim());
    }

    /// <summary>A named schedule.</summary>
    public static ScheduleDescriptor Named(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentException("A named schedule needs a name", nameof(name));
        }

        // The name is trimmed like the cron expression, so " nightly " is stored as "nightly".
        return new ScheduleDescriptor(ScheduleKind.Named, Name: name.Trim());
    }

    /// <summary>
    /// Supports positional deconstruction, as in var (kind, every, cron, name) = schedule.
    /// </summary>
    public void Deconstruct(out ScheduleKind Kind, out TimeSpan? Every, out string? Cron, out string? Name)
    {
        Kind = this.Kind;
        Every = this.Every;
        Cron = this.Cron;
        Name = this.Name;
    }

    /// <inheritdoc />
    public override string ToString() =>
        Kind switch
        {
            ScheduleKind.Interval => $"every {Every}",
            ScheduleKind.Cron => $"cron {Cron}",
            _ => Name ?? "scheduled"
        };
}

/// <summary>How a <see cref="ScheduleDescriptor"/> fires.</summary>
public enum ScheduleKind
{
    Interval,
    Cron,
    Named,
}
