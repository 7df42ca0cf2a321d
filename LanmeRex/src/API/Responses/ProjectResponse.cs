/*
 * Mirrors a stored project including its _id, which CreateProjectRequestBody does not copy.
 */
using LanmeRex.API.RequestBodies;

namespace LanmeRex.API.Responses
{
    public class ProjectResponse
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string buildingName { get; set; }
        public string client { get; set; }
        public string author { get; set; }
        public string size { get; set; }
        public string issueDate { get; set; }
        public Coordinates coordinates { get; set; }
        public string description { get; set; }
        public override string ToString()
        {
            // A null name gives an empty string, so callers never receive null from ToString.
            return name ?? "";
        }
    }
}
