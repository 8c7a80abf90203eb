using System.Globalization;
using System.Linq;
using System.Text;
using Ocularis;

namespace OcularisSharedTools
{
    /// <summary>
    /// Writes an adapter's layout tree as JSON: each group with its layouts and child groups, each
    /// layout with its viewports, their place (relative 0..1) and the camera the probe finds in them.
    /// </summary>
    public static class JSONLayoutFormatter
    {
        public static string formatLayout(ILayoutServer server, IJSONViewcontentProbe probe)
        {
            var sb = new StringBuilder();
            ILayoutGroup root = server.RootGroup();
            if (root == null)
                return "{}";
            AppendGroup(sb, root, probe);
            return sb.ToString();
        }

        private static void AppendGroup(StringBuilder sb, ILayoutGroup group, IJSONViewcontentProbe probe)
        {
            sb.Append("{\"id\":").Append(Quote(group.GetID())).Append(",\"name\":").Append(Quote(group.GetDisplayName())).Append(",\"layouts\":[");
            bool first = true;
            foreach (Layout layout in group.Layouts())
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append("{\"id\":").Append(Quote(layout.GetID())).Append(",\"name\":").Append(Quote(layout.GetDisplayName())).Append(",\"viewports\":[");
                sb.Append(string.Join(",", layout.Viewports().Select(vp => Viewport(vp, probe))));
                sb.Append("]}");
            }
            sb.Append("],\"groups\":[");
            first = true;
            foreach (ILayoutGroup child in group.ChildGroups())
            {
                if (!first) sb.Append(',');
                first = false;
                AppendGroup(sb, child, probe);
            }
            sb.Append("]}");
        }

        private static string Viewport(ViewPort viewport, IJSONViewcontentProbe probe)
        {
            ViewLocation location = viewport.GetLocation();
            JSONViewContentInfo info = viewport.GetContent() == null ? new JSONViewContentInfo() : probe.getContentInfo(viewport.GetContent());
            var sb = new StringBuilder("{\"id\":").Append(Quote(viewport.GetID()));
            if (location != null)
                sb.Append(string.Format(CultureInfo.InvariantCulture, ",\"x\":{0},\"y\":{1},\"x2\":{2},\"y2\":{3}", location.RelX, location.RelY, location.RelX2, location.RelY2));
            return sb.Append(",\"camera_id\":").Append(Quote(info.id)).Append(",\"camera_name\":").Append(Quote(info.name)).Append('}').ToString();
        }

        private static string Quote(string value)
        {
            if (value == null)
                return "null";
            var sb = new StringBuilder("\"");
            foreach (char c in value)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}
