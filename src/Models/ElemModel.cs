/*
 * One exported element: its unique id, a display name and its parameter values sorted under
 * parameter group labels.
 */
using System.Collections.Generic;

namespace Rvt2Json.App.Models
{
    public class ElemModel
    {
        public string externalId { get; set; }
        public string name { get; set; }
        // Parameter group label → parameter name → value.
        public Dictionary<string, Dictionary<string, string>> elements { get; set; }
    }
}
