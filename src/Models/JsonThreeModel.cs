namespace Rvt2Json.App.Models
{
    /// <summary>
    /// The root of the exported JSON.
    /// </summary>
    public class JsonThreeModel
    {
        public ObjModel obj { get; set; }
    }
}
