/*
 * The exported document: its id, its name and the list of its categories.
 */
using System.Collections.Generic;

namespace Rvt2Json.App.Models
{
    public class ObjModel
    {
        public string externalId { get; set; }
        public string name { get; set; }
        public List<CategoryModel> cats { get; set; }
    }
}
