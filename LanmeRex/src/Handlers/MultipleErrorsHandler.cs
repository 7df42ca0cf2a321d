/*
 * Base for handlers that collect error messages while they work and show them at the end:
 * plain-text errors are deduplicated and joined with blank lines, inline-formatted errors go out
 * as one separate message, and both lists are emptied once shown.
 */
using LanmeRex.Helpers;
using System.Collections.Generic;
using System.Linq;
using Inline = System.Windows.Documents.Inline;

namespace LanmeRex.Handlers
{
    internal class MultipleErrorsHandler
    {
        protected List<string> Errors { get; set; } = new();

        protected List<Inline> ErrorsInline { get; set; } = new();

        protected void ShowErrors()
        {
            if (Errors.Count > 0)
            {
                // Dropping duplicates first means an error added once for each of several roofs
                // shows once; e.g. ["A", "B", "A"] is shown as "A\n\nB".
                Errors = Errors.Distinct().ToList();
                var resultString = string.Join("\n\n", Errors);
                MessageHelper.ShowError(resultString);
                Errors.Clear();
            }

            if (ErrorsInline.Count > 0)
            {
                MessageHelper.ShowError(ErrorsInline);
                ErrorsInline.Clear();
            }
        }
    }
}
