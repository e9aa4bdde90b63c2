/// <summary>
/// Pending change to a kid record: create, delete, update or avatar update.
/// </summary>
public enum KidFlagUpdate
{
    STATE_NONE,
    STATE_CREATE,
    STATE_DELETE,
    STATE_UPDATE,
    STATE_UPDATE_WITH_AVATAR
}
