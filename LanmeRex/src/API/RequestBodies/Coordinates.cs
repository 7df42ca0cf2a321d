/*
 * Holds a point's _id and its lat and lng as strings; ToString gives "lat, lng".
 */
namespace LanmeRex.API.RequestBodies
{
    public class Coordinates
    {
        public string _id { get; set; }
        public string lat { get; set; }
        public string lng { get; set; }
        public override string ToString()
        {
            return lat + ", " + lng;
        }

    }    
}
