/// <summary>
/// What an AudioEvent asks: play or stop its sound, or set its value (a volume).
/// </summary>
public enum AUDIOEVENTACTION
{
    Play,
    Stop,
    SetValue
}
