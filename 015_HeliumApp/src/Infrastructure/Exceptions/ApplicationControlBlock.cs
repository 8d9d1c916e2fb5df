/*
 * Finds an application-control load refusal anywhere in an exception chain and builds the
 * translated message and caption that name the blocked file.
 */
using Helium.App.Helpers;

namespace Helium.App.Infrastructure.Exceptions;

public static class ApplicationControlBlock
{
    private const int SystemIntegrityPolicyViolation = unchecked((int)0x800711C7);

    /// <summary>
    /// Walks ex and then each InnerException in turn. The first FileLoadException whose HResult
    /// equals the constant wins, and a null FileName becomes empty. With no match it returns false
    /// and an empty name.
    /// </summary>
    public static bool TryGetBlockedFile(Exception ex, out string blockedFile)
    {
        Exception? current = ex;
        while (current != null)
        {
            if (current is FileLoadException { HResult: SystemIntegrityPolicyViolation } fileLoadException)
            {
                blockedFile = fileLoadException.FileName ?? string.Empty;
                return true;
            }

            current = current.InnerException;
        }

        blockedFile = string.Empty;
        return false;
    }

    public static string GetUserMessage(string blockedFile)
    {
        return string.Format(TranslationHelper.GetString("ApplicationControlBlocked"), blockedFile);
    }

    public static string GetUserMessageCaption()
    {
        return TranslationHelper.GetString("ApplicationControlBlockedCaption");
    }
}
