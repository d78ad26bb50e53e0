/*
 * Builds resource names under the assembly's root namespace and opens window help matched to the
 * current thread's UI culture.
 */
using System.Threading;
using Warehouse.Presentation;

namespace ValtaTro.Resources
{
    public class ResourceHandler : ResourcesProviderBase
    {
        private const string ASSEMBLY_ROOT_NAMESPACE = "ValtaTro.Resources";

        public override string GetResourceName(string resource)
        {
            // "Grid.xml" becomes "ValtaTro.Resources.Grid.xml".
            return ASSEMBLY_ROOT_NAMESPACE + "." + resource;
        }

        public override void ShowWindowHelp(string windowName)
        {
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;

            // Tries the full culture name such as "fr-CA", then the language "fr", then "en"; each
            // later attempt runs only if the earlier TryShowHelpFile returned false.
            if (TryShowHelpFile("ValtaTro", cultureInfo.Name, windowName)) return;
            if (TryShowHelpFile("ValtaTro", cultureInfo.TwoLetterISOLanguageName, windowName)) return; 
            TryShowHelpFile("ValtaTro", "en", windowName);
        }
    }
}
