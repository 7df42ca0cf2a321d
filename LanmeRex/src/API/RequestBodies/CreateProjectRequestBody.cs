/*
 * Builds the JSON body for creating a project from a ProjectResponse, copying every field except
 * _id. DynamicRequestObject turns it into an ExpandoObject. That object always carries name,
 * buildingName, author and coordinates. It adds the four optional text fields only when they are
 * non-empty.
 */
using LanmeRex.API.Responses;
using System.Dynamic;

namespace LanmeRex.API.RequestBodies
{
    public class CreateProjectRequestBody
    {        
        public string name { get; set; }
        public string buildingName { get; set; }
        public string client { get; set; }
        public string author { get; set; }
        public string size { get; set; }
        public string issueDate { get; set; }
        public Coordinates coordinates { get; set; }
        public string description { get; set; }

        /// <summary>
        /// Copies the fields of the chosen or newly filled project.
        /// </summary>
        public CreateProjectRequestBody(ProjectResponse projectResponse)
        {
            name = projectResponse.name;
            buildingName = projectResponse.buildingName;
            client = projectResponse.client;
            author = projectResponse.author;
            size = projectResponse.size;
            issueDate = projectResponse.issueDate;
            // Shares the same Coordinates instance rather than copying it, so a change made
            // through one object is seen through the other.
            coordinates = projectResponse.coordinates;
            description = projectResponse.description;
        }

        public ExpandoObject DynamicRequestObject()
        {
            dynamic bodyObject = new ExpandoObject();
            bodyObject.name = name;
            bodyObject.buildingName = buildingName;
            bodyObject.author = author;
            bodyObject.coordinates = coordinates;
            // Optional fields are left off entirely when null or empty. For example, description
            // "" means no description key appears, while a null author still yields an author key.
            if(HasValue(client)) 
                bodyObject.client = client;
            if(HasValue(size))
                bodyObject.size = size;
            if(HasValue(issueDate))
                bodyObject.issueDate = issueDate;
            if(HasValue(description))
                bodyObject.description = description;            
            return bodyObject;

        }

        /// <summary>
        /// Treats null and "" alike as absent.
        /// </summary>
        private bool HasValue(string s)
        {
            return !string.IsNullOrEmpty(s);
        }

    }
}
