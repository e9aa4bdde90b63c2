/// <summary>
/// Task kinds starting at 1. Values 9 and 10 are skipped, so TASK_EVENTS is 11 and TASK_BDL_AR_SEND
/// is 17.
/// </summary>
public enum TypeTask
{
    TASK_ENTER = 1,
    TASK_FETCH,
    TASK_PING,
    TASK_SNEAKING,
    TASK_LOGIN,
    TASK_FB_LOGIN,
    TASK_FORGOT_PASS,
    TASK_LOGOUT,
    TASK_EVENTS = 11,
    TASK_CHAIN,
    TASK_SPOT,
    TASK_CUSTOM,
    TASK_SUPPORT,
    TASK_CUTT_AR_SEND,
    TASK_BDL_AR_SEND
}
