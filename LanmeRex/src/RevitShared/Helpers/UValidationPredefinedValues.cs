/*
 * Holds a fixed table of thicknesses, each with a Lambda value and a product name, and rounds a
 * thickness up to the nearest listed one.
 */
using System.Collections.Generic;
using System.Linq;

namespace RevitShared.Helpers
{
    public static class UValidationPredefinedValues
    {
        /// <summary>
        /// Returns value unchanged when it exceeds the largest listed thickness; otherwise it
        /// returns the first entry, in list order, that is at least as thick. Because the list
        /// ascends, this is the smallest listed thickness not below value: 85 gives 100, 77 gives
        /// 77, 160 gives 230 across the gap between products, and 500 gives 500.
        /// </summary>
        public static double GetStandardizedThickness(double value)
        {
            return UvalueThermalDatas.Max(x => x.Thickness) - value < 0 ? value :
                UvalueThermalDatas.Where(val => val.Thickness - value >= 0).First().Thickness;
        }
        /// <summary>
        /// Order matters: the lookup takes the first match, so entries must stay sorted by
        /// ascending thickness across both products.
        /// </summary>
        public static List<UvalueThermalData> UvalueThermalDatas = new List<UvalueThermalData>()
        {
            new UvalueThermalData(){Lambda=0.034,Thickness=30, ProductName =ProductNames.Robust_TP.ToString()},
            new UvalueThermalData(){Lambda=0.037,Thickness=50, ProductName=ProductNames.Robust_TP.ToString()},
            new UvalueThermalData(){Lambda=0.037,Thickness=60, ProductName=ProductNames.Robust_TP.ToString()},
            new UvalueThermalData(){Lambda=0.037,Thickness=77, ProductName=ProductNames.Robust_TP.ToString()},
            new UvalueThermalData(){Lambda=0.038,Thickness=100, ProductName=ProductNames.Robust_TP.ToString()},
            new UvalueThermalData(){Lambda=0.038,Thickness=120, ProductName=ProductNames.Robust_TP.ToString()},
            new UvalueThermalData(){Lambda=0.038,Thickness=150, ProductName=ProductNames.Robust_TP.ToString()},

            new UvalueThermalData(){Lambda=0.039,Thickness=230, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=250, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=270, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=280, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=310, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=340, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=370, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=400, ProductName=ProductNames.Robust_Lamel.ToString()},
            new UvalueThermalData(){Lambda=0.039,Thickness=430, ProductName=ProductNames.Robust_Lamel.ToString()}
        };
    }
    /// <summary>
    /// One table row; Thickness is in the same units as the value passed to the lookup.
    /// </summary>
    public class UvalueThermalData
    {
        public double Lambda { get; set; }
        public double Thickness { get; set; }

        public string ProductName { get; set; }
    }

}
