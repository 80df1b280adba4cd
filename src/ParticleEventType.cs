/// <summary>
/// A like particle collected by a tap or collected on its own.
/// </summary>
public enum ParticleEventType
{
    COLLECT,
    AUTOCOLLECT
}
