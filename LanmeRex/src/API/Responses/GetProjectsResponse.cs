/*
 * Wraps the project list that GetUserProjectsAsync reads from result.
 */
using System.Collections.Generic;

namespace LanmeRex.API.Responses
{
    public class GetProjectsResponse
    {
        public List<ProjectResponse> result { get; set; }

    }
}
