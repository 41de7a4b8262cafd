namespace JasperFx.Events.EventModeling;

/// <summary>What a specification expects to come of its act.</summary>
public enum SpecificationOutcomeKind
{
    EventEmitted,
    ReadModel,
    Refusal,
    MessageCaused,
    BoundaryExpectation,
    NothingEmitted,
}
