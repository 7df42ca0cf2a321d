/*
 * Builds the WPF rich-text messages shown for roof validation failures, each as a Span made of
 * fixed text, the roof name in quotes and clickable ids. Every id link comes from CreateHyperlink,
 * which stores the id in CommandParameter so the caller's click handler can read back which
 * element to select. All but the family-not-loaded message start with the same failed-check header
 * plus a roof or pin id link, then add a message-specific line. Each public method ends its span
 * with two LineBreaks, so spans appended one after another in an errors list stay separated by a
 * blank line.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace LanmeRex.Helpers
{
    /// <summary>
    /// Inline messages for <see cref="LanmeRex.UI.UserControls.ErrorsSection"/>
    /// </summary>
    internal static class InlineMessageHelper
    {
        /// <summary>
        /// Create hyperlink
        /// </summary>
        /// <param name="id"></param>
        /// <param name="clickHandler"></param>
        /// <returns>Hyperlink needed for selectin errorswith ID</returns>
        private static Hyperlink CreateHyperlink(int id, RoutedEventHandler clickHandler = null)
        {
            // The id is boxed into CommandParameter rather than shown; the link text is added by
            // each caller, and a handler such as SelectElement converts CommandParameter back to
            // an int to pick the element.
            Hyperlink hyperlink = new Hyperlink { CommandParameter = id };
            // With no handler the link still renders but clicking it does nothing; every public
            // method here passes its caller's handler through unchanged.
            if (clickHandler != null)
            {
                hyperlink.Click += clickHandler;
            }
            return hyperlink;
        }

        /// <summary>
        /// Create inline message
        /// </summary>
        /// <param name="clickHandler">SelectItem method with clicker type args</param>
        /// <param name="roofId">roof ID</param>
        /// <param name="drainageId">drainage ID</param>
        /// <param name="roofName">roof name</param>
        /// <returns>Span</returns>
        public static Span CreateDrainageAreaTooBigError(RoutedEventHandler clickHandler, int roofId, int drainageId, string roofName)
        {
            Span span = new Span();
            // The roof name is concatenated raw between quotes, so a name of Roof A yields Roof
            // name:"Roof A" on its own line, and the text ends at "Roof ID: " so the link follows
            // directly.
            span.Inlines.Add("Drainage area check failed!\nCan't validate roof\nRoof name:\"" + roofName + "\"\nRoof ID: ");

            Hyperlink hyperlink = CreateHyperlink(roofId, clickHandler);
            // The newline is inside the link text, so the line break after the roof id is part of
            // the clickable run and the next text starts on a fresh line.
            hyperlink.Inlines.Add(string.Format("{0}\n", roofId));
            span.Inlines.Add(hyperlink);

            span.Inlines.Add("Drainage point with ID: ");


            // The same local is reused for a second link; the first is already in the span, so
            // reassigning the variable doesn't remove it. This one carries the drainage point's
            // id, so clicking selects the drain instead of the roof.
            hyperlink = CreateHyperlink(drainageId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}", drainageId));
            span.Inlines.Add(hyperlink);

            // Chosen by the caller when the region's area is above PMax; the sibling method is the
            // PMin counterpart with an otherwise identical layout.
            span.Inlines.Add(" has bigger draiange area value than Pmax.");
            // Two breaks leave a blank line before whatever span the caller adds next.
            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }

        /// <summary>
        /// Create inline message
        /// </summary>
        /// <param name="clickHandler">SelectItem method with clicker type args</param>
        /// <param name="roofId">roof ID</param>
        /// <param name="drainageId">drainage ID</param>
        /// <param name="roofName">roof name</param>
        /// <returns>Span</returns>
        public static Span CreateDrainageAreaTooSmallError(RoutedEventHandler clickHandler, int roofId, int drainageId, string roofName)
        {
            Span span = new Span();
            span.Inlines.Add("Drainage area check failed!\nCan't validate roof\nRoof name:\"" + roofName + "\"\nRoof ID: ");

            Hyperlink hyperlink = CreateHyperlink(roofId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}\n", roofId));
            span.Inlines.Add(hyperlink);

            span.Inlines.Add("Drainage point with ID: ");


            hyperlink = CreateHyperlink(drainageId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}", drainageId));
            span.Inlines.Add(hyperlink);

            span.Inlines.Add(" has smaller draiange area value than Pmin.");
            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }

        /// <summary>
        /// Create inline message
        /// </summary>
        /// <param name="clickHandler">SelectItem method with clicker type args</param>
        /// <param name="roofId">roof ID</param>
        /// <param name="roofName">roof name</param>
        /// <returns>Span</returns>
        public static Span CreateDrainageMultipleDrainPointsError(RoutedEventHandler clickHandler, int roofId, string roofName)
        {
            Span span = new Span();
            span.Inlines.Add("Drainage area check failed!\nCan't validate roof\nRoof name:\"" + roofName + "\"\nRoof ID: ");

            Hyperlink hyperlink = CreateHyperlink(roofId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}\n", roofId));
            span.Inlines.Add(hyperlink);

            // Verbatim string with no escapes; the caller emits it when two drain regions on the
            // same roof share faces.
            span.Inlines.Add(@"Error in design. Multiple drain points assigned to one drainage region.");
            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }

        /// <summary>
        /// Create inline message
        /// </summary>
        /// <param name="clickHandler">SelectItem method with clicker type args</param>
        /// <param name="roofId">roof ID</param>
        /// <param name="roofName">roof name</param>
        /// <returns>Span</returns>
        public static Span CreateDrainageIntersectError(RoutedEventHandler clickHandler, int roofId, string roofName)
        {
            Span span = new Span();
            span.Inlines.Add("Drainage area check failed!\nCan't validate roof\nRoof name:\"" + roofName + "\"\nRoof ID: ");

            Hyperlink hyperlink = CreateHyperlink(roofId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}\n", roofId));
            span.Inlines.Add(hyperlink);

            // Used when no roof top face lies around a drain point, so there is no region to
            // check; only the roof id link is offered.
            span.Inlines.Add("Contact support for help!");
            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }

        /// <summary>
        /// Create inline message
        /// </summary>
        /// <param name="clickHandler">SelectItem method with clicker type args</param>
        /// <param name="roofId">roof ID</param>
        /// <param name="roofName">roof name</param>
        /// <returns>Span</returns>
        public static Span CreateDrainageFamilyMissingError(RoutedEventHandler clickHandler, int roofId, string roofName, string familyName)
        {
            Span span = new Span();
            span.Inlines.Add("Drainage area check failed!\nCan't validate roof\nRoof name:\"" + roofName + "\"\nRoof ID: ");

            Hyperlink hyperlink = CreateHyperlink(roofId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}\n", roofId));
            span.Inlines.Add(hyperlink);

            // familyName is inserted unquoted, so with the drain family name the line reads There
            // is no <name> family placed on roof!
            span.Inlines.Add(@"There is no " + familyName + " family placed on roof!");
            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }

        /// <summary>
        /// Create inline message
        /// </summary>
        /// <param name="clickHandler">SelectItem method with clicker type args</param>
        /// <param name="roofId">roof ID</param>
        /// <param name="roofName">roof name</param>
        /// <returns>Span</returns>
        public static Span CreateDrainageWireframeMissingError(RoutedEventHandler clickHandler, int roofId, string roofName)
        {
            Span span = new Span();
            span.Inlines.Add("Drainage area check failed!\nCan't validate roof\nRoof name:\"" + roofName + "\"\nRoof ID: ");

            Hyperlink hyperlink = CreateHyperlink(roofId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}\n", roofId));
            span.Inlines.Add(hyperlink);

            span.Inlines.Add(@"Please modify roof subelements following Quaterex Roof Designer instructions!");
            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }

        /// <summary>
        /// Create inline message
        /// </summary>
        /// <param name="familyName"></param>
        /// <returns>Span</returns>
        public static Span CreateDrainageFamilyNotLoadedError(string familyName)
        {
            Span span = new Span();
            // No roof is known at this stage, so the span has no link and no click handler; it is
            // emitted when the drain family is absent from the model.
            span.Inlines.Add(familyName + " family not found, or not placed on roofs in current view! Aborting validation!");
            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }


        /// <summary>
        /// Same layout as the roof messages but with a slope header and a pin id link, so clicking
        /// selects the placed pin rather than the roof.
        /// </summary>
        public static Span CreatePinWireframePlacedError(RoutedEventHandler clickHandler, int pinId, string roofName)
        {
            Span span = new Span();
            span.Inlines.Add("Roof slope validation failed!!\nCan't validate roof\nRoof name:\"" + roofName + "\"\nPin ID: ");

            Hyperlink hyperlink = CreateHyperlink(pinId, clickHandler);
            hyperlink.Inlines.Add(string.Format("{0}\n", pinId));
            span.Inlines.Add(hyperlink);

            span.Inlines.Add(@"Please modify roof subelements following Quaterex Roof Designer instructions!");

            span.Inlines.Add(new LineBreak());
            span.Inlines.Add(new LineBreak());

            return span;
        }

    }
}
