/*
 * Checks a comma-separated string of email addresses. ValidateAllEmailFunctions runs the count
 * check first and then the per-address check, and returns the first result that is not Valid. Each
 * public check delegates to a private helper, and SplitEmails turns the string into trimmed
 * entries.
 */
namespace BlazorSharedUI.Utils;

public class EmailValidator
{
    public static EmailValidatorResult ValidateAllEmailFunctions(string emails, int MaxEmailsAllowedToSend)
    {
        // The count check must come first: it returns EmptyEmailAddress for null, whereas
        // ValidateEmails would call Split on null and throw.
        var countValidationResult = ValidateEmailCount(emails, MaxEmailsAllowedToSend);
        if (countValidationResult != EmailValidatorResult.Valid)
        {
            return countValidationResult;
        }

        var emailValidationResult = ValidateEmails(emails);
        if (emailValidationResult != EmailValidatorResult.Valid)
        {
            return emailValidationResult;
        }

        return EmailValidatorResult.Valid;

    }
    public static EmailValidatorResult ValidateEmail(string email)
    {
        return ValidateEmailHelper(email);
    }

    public static EmailValidatorResult ValidateEmails(string emails)
    {
        return ValidateEmailsHelper(SplitEmails(emails));
    }

    public static EmailValidatorResult ValidateEmailCount(string emails, int MaxEmailsAllowedToSend)
    {
        return ValidateEmailCountHelper(emails, MaxEmailsAllowedToSend);
    }

    private static EmailValidatorResult ValidateEmailCountHelper(string emails, int MaxEmailsAllowedToSend)
    {
        if (string.IsNullOrEmpty(emails))
        {
            return EmailValidatorResult.EmptyEmailAddress;
        }
        else if (MaxEmailsAllowedToSend <= 0)
        {
            return EmailValidatorResult.InvalidEmailCount;
        }
        else
        {
            List<string> emailsList = SplitEmails(emails);
            if (emailsList.Count > MaxEmailsAllowedToSend)
            {
                return EmailValidatorResult.InvalidMaxEmailsAllowed;
            }

            if (emailsList.Count == 0)
            {
                return EmailValidatorResult.InvalidEmailCount;
            }

            return EmailValidatorResult.Valid;
        }
    }

    private static EmailValidatorResult ValidateEmailHelper(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            return EmailValidatorResult.EmptyEmailAddress;
        }
        else if (email.Count(f => f == '@') != 1)
        {
            return EmailValidatorResult.InvalidEmailAddress;
        }
        else
        {
            return EmailValidatorResult.Valid;
        }
    }

    private static EmailValidatorResult ValidateEmailsHelper(List<string> listOfEmails)
    {
        foreach (var element in listOfEmails)
        {
            EmailValidatorResult result = ValidateEmailHelper(element);

            if (result != EmailValidatorResult.Valid)
            {
                return result;
            }
        
        }

        return EmailValidatorResult.Valid;
    }

    private static List<string> SplitEmails(string emails)
    {
        // Entries are trimmed but empty ones are kept, so a blank between two commas still reaches
        // the per-address check.
        return emails.Split(',').ToList().Select(email => email.Trim()).ToList();
    }

}
