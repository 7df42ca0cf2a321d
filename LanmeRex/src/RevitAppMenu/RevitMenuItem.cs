/*
 * Declares the ribbon's commands as static data keyed by ItemKey, which MenuHelper.CreateMenu
 * reads once at startup. All three entries hold a single command, so each becomes a plain push
 * button rather than a pulldown. Each entry also sets AddSeparator, so a separator follows every
 * button, the last one included.
 */
using System.Collections.Generic;
using LanmeRex.Commands;

namespace LanmeRex.RevitAppMenu
{
    /// <summary>
    /// Ribbon layout. Each key gives one button, or a pulldown when its list has several commands,
    /// the first being the pulldown itself.
    /// </summary>
    class RevitMenuItem
    {
        /// <summary>
        /// The static constructor fills this once, before any code first reads it. The collection
        /// initializer adds entries through Add, so a repeated ItemKey would throw while the type
        /// initializes, and the ribbon could not be built.
        /// </summary>
        internal static Dictionary<ItemKey, List<RevitCommand>> Items;

        /// <summary>
        /// ClassName comes from typeof(...).FullName, so a command class that is renamed or moved
        /// stays bound to its button. CommandName is passed only as the button's name and is not
        /// used to find the class.
        /// </summary>
        static RevitMenuItem()
        {
            // Buttons are added in the order this dictionary enumerates its entries.
            Items = new Dictionary<ItemKey, List<RevitCommand>>
            {
                {
ItemKey.RoofSlopeValidationCommand,
new List<RevitCommand>()    {
                    new RevitCommand()
                    {
                        // Adds a panel separator after this button.
                        AddSeparator = true,
                        CommandName = "RoofSlopeValorizationCommand",
                        DisplayName = "Roof Slope Validation",
                        ToolTip = "Validate roof slopes",
                        LongDescription = "Application will verify if all slopes are inclined in 2.5%.",
                        ToolTipFile = string.Empty,
                        ImageName = "RoofSlope",
                        ClassName = typeof(RoofSlopeValidationCommand).FullName,
                        HelpUrl = string.Empty
                    }

    }},
                {
ItemKey.DrainageCheckCommand,
new List<RevitCommand>()    {
                    new RevitCommand()
                    {
                        // As in the first entry, this puts a separator after the drainage button,
                        // between it and the U-value button.
                        AddSeparator = true,
                        CommandName = "DrainageCheckCommand",
                        DisplayName = " Draiage Area Check ",
                        ToolTip = "Validate draining area",
                        LongDescription = "Application will detect roofs for each drainage and calculate the drainage area of corresponding roofs. This step analyses drainage area if it meets requests for given inputs. After processing User will be notified. Drainage area will be checked by comparing whether the roof surfaces which are adjacent to “Quaterex_DorraVel_Drain-Position.rfa” have larger or smaller overall sum than the values which will be predefined in app code.",
                        ToolTipFile = string.Empty,
                        ImageName = "Drainage",
                        ClassName = typeof(DrainageCheckCommand).FullName,
                        HelpUrl = string.Empty
                    }

    }},
                {
ItemKey.UValueCommand,
new List<RevitCommand>()    {
                    new RevitCommand()
                    {
                        // The spaces around DisplayName widen the button label.
                        AddSeparator = true,
                        CommandName = "UValueCommand",
                        DisplayName = "       U-value       ",
                        ToolTip = "U-value check",
                        LongDescription = "Application will take into consideration only flat layer for U value calculation purposes, since overall thickness cannot go below this dimension.",
                        ToolTipFile = string.Empty,
                        ImageName = "UValue",
                        ClassName = typeof(UValueCommand).FullName,
                        HelpUrl = string.Empty
                    }
            }}
            };
        }

    }
}
