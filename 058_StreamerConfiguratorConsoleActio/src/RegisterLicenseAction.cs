/*
 * Registers the product license from either command-line arguments or interactive prompts. Both
 * paths check name, e-mail and key with the license manager's ValidateData and call
 * RegisterApplication only after it succeeds. The command-line path creates its own manager and
 * ends the process on bad details. The interactive path uses the caller's manager and keeps
 * prompting until registration succeeds or the user declines another try.
 */
using System;
using Helium.Abstractions.Interfaces;

namespace Streamer.Configurator.Console.Actions
{
    public static class RegisterLicenseAction
    {
        public static void Execute(string[] args)
        {
            // Entry 0 is the command word, so three details need four entries; any extra entries
            // are ignored.
            if (args.Length < 4)
            {
                throw new ArgumentException("Invalid number of arguments. Usage: register <name> <email> <licenseKey>");
            }

            var name = args[1];
            var email = args[2];
            var key = args[3];

            var licenseManager = new ImLicenseManager.ImLicenseManager(12);
            var result = licenseManager.ValidateData(name, email, key);

            if (!result)
            {
                System.Console.WriteLine("The license details entered weren't correct.");
                // Exit code 1 tells the calling shell that registration failed.
                Environment.Exit(1);
                return;
            }

            licenseManager.RegisterApplication(name, email, key);
            System.Console.WriteLine("Helium Streamer Premium was successfully registered.");
        }

        public static bool ExecuteInteractive(IImLicenseManager licenseManager)
        {
            if (licenseManager.IsLicensed)
            {
                if (!InteractiveWizard.PromptYesNo("Already registered. Re-register with different license details?", false))
                {
                    // Declining keeps the existing registration and reports success.
                    return true;
                }
            }

            while (true)
            {
                var name = InteractiveWizard.Prompt("Name");
                var email = InteractiveWizard.Prompt("E-mail");
                var key = InteractiveWizard.Prompt("License key");

                if (licenseManager.ValidateData(name, email, key))
                {
                    licenseManager.RegisterApplication(name, email, key);
                    System.Console.WriteLine("Helium Streamer Premium was successfully registered!");
                    return true;
                }

                System.Console.WriteLine("The license details entered weren't correct.");

                if (!InteractiveWizard.PromptYesNo("Try again?"))
                {
                    // Reports whether an earlier registration still holds, so an already licensed
                    // install still returns true after a failed re-registration.
                    return licenseManager.IsLicensed;
                }
            }
        }
    }
}
