/// <summary>
/// Steps of a story: its start, the options, the reply to the chosen option, its end.
/// </summary>
public enum StorySequenceState
{
    NONE = 0,
    START,
    OPTIONS,
    REPLY1,
    REPLY2,
    REPLY3,
    END1,
    END2,
    END3
}
