/*
 * Maps resource names into the Feedback namespace and shows a window's help file. It first tries
 * the full UI culture name, then the two-letter language, then English.
 */
using System.Globalization;
using System.Threading;

using Warehouse.Presentation;

namespace Feedback
{
    public class FeedBackResourceHandler : ResourcesProviderBase
    {
        private const string ASSEMBLY_ROOT_NAMESPACE = "Feedback";
        /// <summary>
        /// Prefixes the root namespace, so "Resources.Ok.png" becomes "Feedback.Resources.Ok.png".
        /// </summary>
        public override string GetResourceName(string resource)
        {
            return ASSEMBLY_ROOT_NAMESPACE+"."+resource;
        }

        public override void ShowWindowHelp(string windowName)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentUICulture;            

            // For a "de-DE" UI culture this tries "de-DE", then "de", and finally "en", stopping
            // at the first file that is shown.
            if (TryShowHelpFile(ASSEMBLY_ROOT_NAMESPACE, currentCulture.Name, windowName)) return;
            if (TryShowHelpFile(ASSEMBLY_ROOT_NAMESPACE, currentCulture.TwoLetterISOLanguageName, windowName)) return;

            // Neutral culture
            TryShowHelpFile(ASSEMBLY_ROOT_NAMESPACE, "en", windowName);
        }
    }
}
