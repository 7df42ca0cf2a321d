/*
 * Plain holder pairing an integer element id with a Dmin value kept as text.
 */
namespace RevitShared.Helpers
{
    public class MinHeights
    {
        private int elementId;
        private string dmin;

        public int ElementID { get => elementId; set => elementId = value; }
        public string Dmin { get => dmin; set => dmin = value; }

        public MinHeights()
        {
        }
    }
}
