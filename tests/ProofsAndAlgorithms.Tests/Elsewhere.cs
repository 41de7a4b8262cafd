/*
 * Declares an attribute under the library's label attribute name in another namespace, with
 * constructors that differ in parameter names and count. Six types are marked with it, so label
 * reading can be checked against attributes matched only by name and argument data.
 */
namespace ProofsAndAlgorithms.Tests.Elsewhere;

/// <summary>An attribute of the library's name, declared by another assembly.</summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
public sealed class EventModelLabelAttribute : Attribute
{
    public EventModelLabelAttribute() { }

    public EventModelLabelAttribute(string text) => Label = text;

    public EventModelLabelAttribute(string label, string note) => Label = label;

    public EventModelLabelAttribute(int weight, string text) => Label = text;

    public EventModelLabelAttribute(string first, string second, bool quiet) { }

    public string? Label { get; set; }
}

[EventModelLabel("Positional")] public class Positional;

[EventModelLabel(Label = "Named")] public class Named;

[EventModelLabel(" ")] [EventModelLabel("Second")] public class BlankFirst;

[EventModelLabel("one", "two", true)] public class TwoStrings;

/// <summary>
/// The named Label overwrites the constructor's value on an instance; attribute data still holds
/// both.
/// </summary>
[EventModelLabel("By parameter", "a note", Label = "By name")] public class Both;

[EventModelLabel(3, "With a number")] public class StringAndNumber;
