/*
 * Holds fixed family, roof type and template file names that the family-loading helper searches
 * for and loads, plus link addresses.
 */
namespace LanmeRex
{
    class QuaterexConstants
    {
        /// <summary>
        /// Same text as DrainPositionFamilyName; the loading helper checks for the drain position
        /// through that other constant.
        /// </summary>
        internal const string DrainagePointFamilyName = "QUATEREX_DorraVel_Drain-Position";

        internal const string HelpLinkAddress = "www.roofproducts.example";
        internal const string ProfilePageLinkAddress = "http://app-roofdesigner.example/user-dashboard";
        internal const string ForgotPasswordLinkAddress = "https://login.example/signin/forgot-password";

        internal const string ErrorPinFamilyName = "pin";
        internal const string DrainPositionFamilyName = "QUATEREX_DorraVel_Drain-Position";
        internal const string SlopeVolumeFamilyName = "QUATEREX_DorraVel_Slope-Volume";
        internal const string WedgeVolumeFamilyName = "QUATEREX_DorraVel_Wedge-Volume";
        /// <summary>
        /// The template file name that the helper opens and later closes by path.
        /// </summary>
        internal const string TemplateDocument = "QUATEREX_Warm_Roof_Template_2017";
        /// <summary>
        /// These three are roof type names: the loader looks for each among the project's roof
        /// types and copies any that are absent from the template project.
        /// </summary>
        internal const string MaterialsFamily = "QUATEREX_DorraVel_Materials_Family";
        internal const string WarmRoofConcrete = "QUATEREX_DorraVel_Warm_Roof_Concrete";
        internal const string WarmRoofSteel = "QUATEREX_DorraVel_Warm_Roof_Steel";
    }
}
