/*
 * Outcomes of email validation; Valid is 4, and the default value is InvalidEmailCount, not Valid.
 */
using System.ComponentModel.DataAnnotations;

namespace BlazorSharedUI.Utils
{
    public enum EmailValidatorResult
    {
        InvalidEmailCount,
        InvalidEmailAddress,
        EmptyEmailAddress,
        InvalidMaxEmailsAllowed,
        Valid,
    }
}
