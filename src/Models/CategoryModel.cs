/*
 * One category in the exported JSON, with its families listed as TypeModel entries.
 */
using System.Collections.Generic;

namespace Rvt2Json.App.Models
{
    public class CategoryModel
    {
        public string category { get; set; }
        public List<TypeModel> types { get; set; }
    }
}
