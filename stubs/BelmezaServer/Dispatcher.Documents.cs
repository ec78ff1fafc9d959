// Part of the server stand-in: documents attached to items (served as files by OpenFile/GetChunk)
// and item logos with their hashes.
using System.IO;
using System.Linq;
using BELMEZA.Scan.Communication;

namespace BelmezaServer
{
    public sealed partial class Dispatcher
    {
        /// <summary>The item's documents of the asked extensions; the hash only when asked for (getLink gives it).</summary>
        BTSLinkList GetLinks(BTSGetLinks request)
        {
            var extensions = (request.extensions ?? "").Split(',').Select(e => "." + e.Trim().TrimStart('.')).Where(e => e.Length > 1).ToList();
            return new BTSLinkList
            {
                linkInfo = _data.links
                    .Where(l => l.parent.id == request.parentId && (int)l.parent.ot == request.iOtParent)
                    .Where(l => extensions.Count == 0 || extensions.Contains(Path.GetExtension(l.file)))
                    .Select(l => LinkReply(l, request.createHash)).ToList()
            };
        }

        BTSLinkList GetLink(BTSGetLink request)
        {
            var link = _data.links.FirstOrDefault(l => l.linkId == request.linkId);
            return link == null
                ? new BTSLinkList { result = BTSResult.ObjectLookupFailed }
                : new BTSLinkList { linkInfo = new[] { LinkReply(link, true) }.ToList() };
        }

        BTSLink LinkReply(Link link, bool withHash) => new BTSLink
        {
            linkId = link.linkId, iLinkLevel = 0, linkName = link.linkName, urlExpanded = link.file,
            hash = withHash ? ServerData.Hash(File.ReadAllBytes(_data.FilePath(link.file))) : null,
        };

        /// <summary>The logos of the items that have one; items without a logo are left out.</summary>
        BTSLogos GetLogo(BTSGetLogo request)
        {
            return new BTSLogos
            {
                logos = (request.items ?? new System.Collections.Generic.List<BTSItem>())
                    .Select(item => (item, logo: _data.LogoOf(item)))
                    .Where(found => found.logo != null)
                    .Select(found => new BTSLogo { item = found.item, logo = found.logo, hash = ServerData.Hash(found.logo) })
                    .ToList()
            };
        }
    }
}
