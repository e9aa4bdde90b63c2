/// <summary>
/// Send state of a kid record: none, sending or receiving.
/// </summary>
public enum KidFlagSend
{
    STATE_NONE,
    STATE_SEND,
    STATE_RECEIVE
}
