/// <summary>
/// Request chain kinds, numbered explicitly from 0 to 4.
/// </summary>
public enum RequestChainType
{
    None = 0,
    ChainOnly = 1,
    ChainAndFetch = 2,
    ChainAndLogOut = 3,
    ChainAndNonLogged = 4,
}
