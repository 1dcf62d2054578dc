// A stand-in for the CAD host's API: the custom exporter and the export context it calls. The host
// walks the view's geometry; this stand-in has none, so it only starts, opens and closes the view
// and finishes.
namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction
    {
        Proceed
    }

    public class ViewNode
    {
        public int LevelOfDetail { get; set; }
    }

    public class FaceNode
    {
    }

    public class InstanceNode
    {
    }

    public class LightNode
    {
    }

    public class LinkNode
    {
    }

    public class MaterialNode
    {
    }

    public class PolymeshTopology
    {
    }

    public class RPCNode
    {
    }

    public interface IExportContext
    {
        bool Start();

        void Finish();

        bool IsCanceled();

        RenderNodeAction OnViewBegin(ViewNode node);

        void OnViewEnd(ElementId elementId);

        RenderNodeAction OnElementBegin(ElementId elementId);

        void OnElementEnd(ElementId elementId);

        RenderNodeAction OnInstanceBegin(InstanceNode node);

        void OnInstanceEnd(InstanceNode node);

        RenderNodeAction OnLinkBegin(LinkNode node);

        void OnLinkEnd(LinkNode node);

        RenderNodeAction OnFaceBegin(FaceNode node);

        void OnFaceEnd(FaceNode node);

        void OnRPC(RPCNode node);

        void OnLight(LightNode node);

        void OnMaterial(MaterialNode node);

        void OnPolymesh(PolymeshTopology node);
    }

    public class CustomExporter
    {
        private readonly IExportContext context;

        public CustomExporter(Document document, IExportContext context)
        {
            this.context = context;
        }

        public void Export(View view)
        {
            if (!context.Start())
                return;
            context.OnViewBegin(new ViewNode());
            context.OnViewEnd(view.Id);
            context.Finish();
        }
    }
}
