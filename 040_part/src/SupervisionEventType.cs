/// <summary>
/// Kind of a supervision event; the site provider's record carries it as one character.
/// </summary>
public enum SupervisionEventType
{
    Action = 'A',
    Warning = 'W',
    Error = 'E',
    Snapshot = 'S'
}
