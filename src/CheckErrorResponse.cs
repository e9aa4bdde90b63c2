/*
 * Turns one exact server error message into an UnauthorizedAccessException carrying "401
 * Unauthorized".
 */
using System;

public class CheckErrorResponse {
    private static string UNAUTHORIZED = "java.io.IOException: Received authentication challenge is null";

    public CheckErrorResponse() {

    }

    public static void CheckUnauthorizedException (string error) {
        // Only an exact, case-sensitive match throws; any other error text returns quietly.
        if (error.CompareTo (UNAUTHORIZED) == 0) {
            throw new UnauthorizedAccessException ("401 Unauthorized");
        }
    }
}
