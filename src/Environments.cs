/// <summary>
/// Three environments, in order: staging, beta and production.
/// </summary>
public enum Environments
{
    STAGING,
    BETA,
    PROD
}
