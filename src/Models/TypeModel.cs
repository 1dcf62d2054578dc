using System.Collections.Generic;

namespace Rvt2Json.App.Models
{
    /// <summary>
    /// A family and its elements; name is the family name.
    /// </summary>
    public class TypeModel
    {
        public string name { get; set; }
        public List<ElemModel> elements { get; set; }
    }
}
