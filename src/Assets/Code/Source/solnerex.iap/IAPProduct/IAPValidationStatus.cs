/*
 * Outcomes of a purchase validation. Validating is the in-progress value that ValidateIAPCommand
 * waits on, and any other value ends that wait.
 */
using System.Reflection;

namespace solnerex.iap.store
{
	[System.Reflection.Obfuscation(Exclude = false, ApplyToMembers = true, StripAfterObfuscation = true)]
    public enum IAPValidationStatus
    {
        Validating,
        Valid,
        Failed,
        Invalid,
        AlreadyPurchased,
        Timeout,
        ServerError
    }
}
