/*
 * Turns an XML package manifest read from a stream into the shared manifest object, using a
 * forward-only XmlReader. The constructor walks the document. On each recognised section element
 * it hands a ReadSubtree reader to a Parse method that fills one part of manifest. Identity
 * attributes are read in place, while ExtensionsConfiguration and ActiveX entries are kept as raw
 * inner XML. Element names are matched upper-cased with their prefix, so only the bare and appv:
 * spellings listed are accepted. Most reads sit in their own try/catch, so a bad field is logged
 * through ManifestDebugToLog and parsing goes on with the next node.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;

using LookAtAppVFile.AppVManifest;

namespace LookAtAppVFile
{
    public partial class AppXManifest
    {
        /// <summary>
        /// Forwards msg and its level to MainWindow.DumpToTextLog. In this file, level 10 marks a
        /// field or section that failed to read. Level 11 marks an unknown element, category or OS
        /// string, or a single extension entry that failed.
        /// </summary>
        public void ManifestDebugToLog(int level, string msg)
        {
            MainWindow.DumpToTextLog(level, msg);
            return;
        }

        // debug utility wotnt be released to production
        private void Unknown4Debug(string value)
        {
        }
        /// <summary>
        /// Receives the name of any node type the switches do not list, and its empty body means
        /// such nodes are passed over. Every XmlNodeType value except None has its own case in each
        /// switch, so only None could reach it.
        /// </summary>
        private void Unknown4DebugType(string value)
        {
        }

        // Reads an element's text as ReadElementContentAsString does, throwing on child elements,
        // but leaves the reader on the element's end tag, so the parsing loop's next Read lands
        // on the following sibling even where no whitespace lies between them.
        private static string ReadElementContentToEndTag(XmlReader x)
        {
            // An empty element such as <Logo/> has no end tag, so the reader stays on the element
            // itself and "" comes back. The caller's next Read still moves to the following
            // sibling.
            if (x.IsEmptyElement) return "";
            // Moves onto the first content node. ReadContentAsString then joins consecutive text,
            // CDATA and whitespace, skips comments and processing instructions, and stops at the
            // first node that is neither. For <Logo>a.png</Logo> it returns "a.png" with the
            // reader on </Logo>.
            x.Read();
            string text = x.ReadContentAsString();
            // Any stop other than the end tag means a child element was met. For
            // <Logo>a<b/></Logo> the read returns "a" but stops on <b>, so the method throws, and
            // the caller's catch logs the field and leaves it as it was.
            if (x.NodeType != XmlNodeType.EndElement)
                throw new XmlException(x.Name + " is a child element, not text.");
            return text;
        }

        // Reads an element's inner markup as ReadInnerXml does, but leaves the reader on the
        // element's end tag, as ReadElementContentToEndTag does.
        private static string ReadInnerXmlToEndTag(XmlReader x)
        {
            // ReadSubtree returns a reader that starts before the current element and covers only
            // it and its descendants, advancing the same underlying reader.
            XmlReader xI = x.ReadSubtree();
            // This first Read puts the subtree reader on the element itself, so ReadInnerXml
            // returns the children's markup without the element's own tags. An empty element
            // yields "".
            xI.Read();
            return xI.ReadInnerXml();
        }

        /// <summary>
        /// Result object that every Parse method writes into. It exists before the constructor body
        /// runs, so after a failure it still holds whatever sections were filled up to that point.
        /// </summary>
        public Manifest manifest = new Manifest();

        /// <summary>
        /// Reads fs from its current position until the XML ends or an exception escapes the loop.
        /// The empty catch at the end keeps parse failures from reaching the caller, who then sees
        /// only the fields filled so far.
        /// </summary>
        public AppXManifest(Stream fs)
        {
            try
            {
                // The using disposes the reader when the loop ends or an exception leaves it. With
                // default settings XmlReader.Create does not close fs, so the stream stays with
                // the caller.
                using (XmlReader xR = XmlReader.Create(fs))
                {
                // Each Read visits the next node in document order and descends into elements that
                // were not consumed. Sections handed to a Parse method are consumed there, so this
                // loop sees only nodes outside them.
                while (xR.Read())
                {
                    switch (xR.NodeType)
                    {
                        case XmlNodeType.Element: 
                            // Name is the qualified name with its prefix. "appv:Applications" and
                            // "Applications" therefore need separate cases, and any other prefix
                            // falls to default.
                            switch (xR.Name.ToUpper())
                            {
                                // Wrapper elements are passed over without being consumed, so the
                                // loop continues into their children and meets the sections
                                // handled below.
                                case "PACKAGE":
                                    break;
                                case "ASSETINTELLIGENCE":
                                    break;
                                case "APPV:ASSETINTELLIGENCE":
                                    break;
                                case "IDENTITY":
                                    // An Identity element with no attributes leaves
                                    // manifest.identity unchanged.
                                    if (!xR.HasAttributes)  break;
                                    // GetAttribute returns null for a missing attribute, so an
                                    // absent Name, Publisher or Version is stored as null without
                                    // raising. The try blocks only catch reader errors.
                                    try { manifest.identity.Name      = xR.GetAttribute("Name"); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Identity.Name ERR=" + e.Message); }
                                    try { manifest.identity.Publisher = xR.GetAttribute("Publisher"); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Identity.Publisher ERR=" + e.Message); }
                                    try { manifest.identity.Version   = xR.GetAttribute("Version"); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Identity.Version ERR=" + e.Message); }
                                    // GetAttribute matches the qualified name exactly as written,
                                    // so only the appv prefix is found here. A PackageId written
                                    // with the auto-ns1 prefix is tried next.
                                    try { manifest.identity.PackageId = xR.GetAttribute("appv:PackageId"); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Identity.PackageId ERR=" + e.Message); }
                                    // The fallback runs when the first lookup gave null or "". A
                                    // present but empty appv:PackageId is also replaced. Example:
                                    // appv:PackageId="" with auto-ns1:PackageId="X" stores "X",
                                    // and with no auto-ns1 attribute it stores null.
                                    if (manifest.identity.PackageId==null || manifest.identity.PackageId.Length==0)
                                        try { manifest.identity.PackageId = xR.GetAttribute("auto-ns1:PackageId"); }
                                        catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Identity.PackageId ERR=" + e.Message); }
                                    // VersionId uses the same two-step lookup as PackageId: the
                                    // appv form first, then auto-ns1 when that is null or empty.
                                    try { manifest.identity.VersionId = xR.GetAttribute("appv:VersionId"); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Identiry.VersionId ERR=" + e.Message); }
                                    if (manifest.identity.VersionId == null || manifest.identity.VersionId.Length == 0)
                                        try { manifest.identity.VersionId = xR.GetAttribute("auto-ns1:VersionId"); }
                                        catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Identiry.VersionId ERR=" + e.Message); }
                                    break;
                                case "PROPERTIES":
                                    // The Parse method reads the subtree reader to its end, which
                                    // leaves the main reader on the section's last node, so the
                                    // next Read here moves past the whole section. If it throws
                                    // partway, the error is logged and this loop resumes from
                                    // wherever the main reader was left.
                                    try { ParseProperties(xR.ReadSubtree()); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Properties ERR=" + e.Message); }
                                    break;
                                case "RESOURCES":
                                    try { ParseResources(xR.ReadSubtree()); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Resources ERR=" + e.Message); }
                                    break;
                                case "PREREQUISITES":
                                    try { ParsePrerequisites(xR.ReadSubtree()); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Prerequisites ERR=" + e.Message); }
                                    break;
                                // Applications, Extensions, ExtensionsConfiguration and
                                // AssetIntelligenceProperties accept both spellings. Properties,
                                // Resources and Prerequisites have no appv: case, so a prefixed
                                // form of those goes to default.
                                case "APPV:APPLICATIONS":
                                case "APPLICATIONS":
                                    try { ParseApplications(xR.ReadSubtree()); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Applications ERR=" + e.Message); }
                                    break;
                                case "EXTENSIONS":
                                case "APPV:EXTENSIONS":
                                    try { ParseExtensions(xR.ReadSubtree()); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Extensions ERR=" + e.Message); }
                                    break;
                                case "EXTENSIONSCONFIGURATION":
                                case "APPV:EXTENSIONSCONFIGURATION":
                                    // Copied as raw inner XML rather than parsed, so nothing
                                    // inside ExtensionsConfiguration is checked or logged.
                                    // ReadInnerXmlToEndTag leaves the reader on this element's end
                                    // tag, so the outer loop resumes at the next sibling.
                                    manifest.extensionsconfiguration.unknownInternal = ReadInnerXmlToEndTag(xR);
                                    break;
                                case "ASSETINTELLIGENCEPROPERTIES":
                                case "APPV:ASSETINTELLIGENCEPROPERTIES":
                                    try { ParseAssetIntelligenceProperties(xR.ReadSubtree()); }
                                    catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:AssetIntelligence ERR=" + e.Message); }
                                    break;
                                // An unknown element is logged at level 11 but not consumed, so
                                // the loop still descends into its children, and each child is
                                // matched or logged in turn.
                                default:
                                    Unknown4Debug(xR.Name);
                                    ManifestDebugToLog(11, "AppXManifest: Unknown element=" + xR.Name);
                                    break;
                            }
                            break;
                        // Non-element nodes, end tags included, are ignored here. Values come only
                        // from elements and their attributes.
                        case XmlNodeType.Attribute: break;
                        case XmlNodeType.Text: break;
                        case XmlNodeType.CDATA: break;
                        case XmlNodeType.EntityReference: break;
                        case XmlNodeType.Entity: break;
                        case XmlNodeType.ProcessingInstruction: break;
                        case XmlNodeType.Comment: break;
                        case XmlNodeType.Document: break;
                        case XmlNodeType.DocumentType: break;
                        case XmlNodeType.DocumentFragment: break;
                        case XmlNodeType.Notation: break;
                        case XmlNodeType.Whitespace: break;
                        case XmlNodeType.SignificantWhitespace: break;
                        case XmlNodeType.EndElement: break;
                        case XmlNodeType.EndEntity: break;
                        case XmlNodeType.XmlDeclaration: break;
                        default:
                            Unknown4DebugType(xR.NodeType.ToString());
                            break;
                    }
                }
                }
            }
         catch
         {
         }
    }
        /// <summary>
        /// Reads one Extensions block from its subtree reader. Each Extension element is dispatched
        /// on its Category attribute, upper-cased, to a parser that gets that Extension's own
        /// subtree, so the entry's children never reach this switch. A failed entry is logged at
        /// level 11 and the loop goes on. Anything escaping the loop is logged at level 10 and ends
        /// the block.
        /// </summary>
        private void ParseExtensions(XmlReader xR)
        {
            try
            {
                // The first Read lands on the Extensions element itself, which the first two cases
                // pass over.
                while (xR.Read())
                {
                    switch (xR.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xR.Name.ToUpper())
                            {
                                case "EXTENSIONS":
                                    break;
                                case "APPV:EXTENSIONS":
                                    break;
                                // Three prefixed forms of Extension are accepted. An Extension
                                // with no attributes has no Category, so it is passed over
                                // unconsumed, and its children then go through the outer default
                                // case.
                                case "EXTENSION":
                                case "APPV:EXTENSION":
                                case "APPV1.1:EXTENSION":
                                    if (!xR.HasAttributes) break;
                                    string category = xR.GetAttribute("Category");
                                    // Category is read with GetAttribute, which returns null when
                                    // the attribute is absent. That extension then goes to the
                                    // default branch, and the later extensions are still read.
                                    switch (category?.ToUpper()) // extensions, the most complicated part
                                    {
                                        case "APPV.APPPATH":
                                            // HasAppPaths is set before ParseAnAppPath runs, so it
                                            // stays true even when that entry fails. Every other
                                            // kind sets its flag only after its parser returns.
                                            try { manifest.extensions.HasAppPaths = true;  ParseAnAppPath(xR.ReadSubtree());}
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.SHORTCUT":
                                            try { ParseAShortcut(xR.ReadSubtree()); manifest.extensions.HasShortcuts = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.FILETYPEASSOCIATION":
                                            try { ParseAnFileTypeAssociation(xR.ReadSubtree()); manifest.extensions.HasFileTypeAssociations = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.COM":
                                            // The returned object is appended before HasComObjects
                                            // is set. A throw inside ParseAComObject therefore
                                            // adds nothing and leaves the flag as it was. The
                                            // browser plugin and SxS cases below follow the same
                                            // order.
                                            try { ComObject comObject = ParseAComObject(xR.ReadSubtree()); manifest.extensions.ComObjectlist.Add(comObject); manifest.extensions.HasComObjects = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.URLPROTOCOL":
                                            try { ParseAnUrlProtocol(xR.ReadSubtree()); manifest.extensions.HasUrlProtocols = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.APPLICATIONCAPABILITIES":
                                            try { ParseAnApplicationCapabilities(xR.ReadSubtree()); manifest.extensions.HasApplicationCapabilities = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.SOFTWARECLIENT":
                                            try { ParseASoftwareClient(xR.ReadSubtree()); manifest.extensions.HasSoftwareClients = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.FONTS":
                                            try { ParseFonts(xR.ReadSubtree()); manifest.extensions.HasFonts = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.SERVICE":
                                            try { ParseServices(xR.ReadSubtree()); manifest.extensions.HasServices = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.OBJECTS":
                                            try { ParseObjects(xR.ReadSubtree()); manifest.extensions.HasObjects = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.ENVIRONMENTVARIABLES":
                                            try { ParseEnvironmentVariables(xR.ReadSubtree()); manifest.extensions.HasEnvironmentVariables = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:Extensions ERR=" + ex.Message); }
                                            break;
                                        case "APPV.SHELLEXTENSION":
                                            try { ParseAShellExtension(xR.ReadSubtree()); manifest.extensions.HasShellExtensions = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:ShellExtension ERR=" + ex.Message); }
                                            break;
                                        case "APPV.ACTIVEX":
                                            // ActiveX entries are kept as raw inner XML and not
                                            // parsed. ReadInnerXmlToEndTag leaves the reader on
                                            // the element's end tag, so its children never reach
                                            // this loop.
                                            try { Extension_ActiveX eA = new Extension_ActiveX(); eA.innerxml = ReadInnerXmlToEndTag(xR); manifest.extensions.ActiveXs.Add(eA); manifest.extensions.HasActiveXs = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:ActiveX ERR=" + ex.Message); }
                                            break;
                                        case "APPV.BROWSERPLUGIN":
                                            try { Extension_BrowserHelperObject browserHelperObject = ParseABrowserPlugin(xR.ReadSubtree()); manifest.extensions.BrowserHelperObjects.Add(browserHelperObject); manifest.extensions.HasBrowserHelperObjects = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:BHO ERR=" + ex.Message); }    
                                            break;
                                        case "APPV.SXSASSEMBLY":
                                            try { Extension_SxSAssembly sxs = ParseASxsAssembly(xR.ReadSubtree()); manifest.extensions.SxSAssemblies.Add(sxs); manifest.extensions.HasSxsAssemblies = true; }
                                            catch (Exception ex) { ManifestDebugToLog(11, "AppXManifest:SxSAss ERR=" + ex.Message); }
                                            break;
                                        // String concatenation turns a null category into empty
                                        // text, so the log line then ends at "=". The Extension is
                                        // not consumed, and its children pass through the outer
                                        // default case.
                                        default:
                                            Unknown4Debug(category);
                                            ManifestDebugToLog(11, "AppXManifest:Extensions Unknown attribute=" + category);
                                            break;
                                    }
                                    break;
                                // Other element names are passed over without a log line. This
                                // includes children of an Extension whose category was logged as
                                // unknown.
                                default:
                                    Unknown4Debug(xR.Name);
                                    break;
                            }
                            break;
                        case XmlNodeType.Attribute: break;
                        case XmlNodeType.Text: break;
                        case XmlNodeType.CDATA: break;
                        case XmlNodeType.EntityReference: break;
                        case XmlNodeType.Entity: break;
                        case XmlNodeType.ProcessingInstruction: break;
                        case XmlNodeType.Comment: break;
                        case XmlNodeType.Document: break;
                        case XmlNodeType.DocumentType: break;
                        case XmlNodeType.DocumentFragment: break;
                        case XmlNodeType.Notation: break;
                        case XmlNodeType.Whitespace: break;
                        case XmlNodeType.SignificantWhitespace: break;
                        case XmlNodeType.EndElement: break;
                        case XmlNodeType.EndEntity: break;
                        case XmlNodeType.XmlDeclaration: break;
                        default:
                            Unknown4DebugType(xR.NodeType.ToString());
                            break;
                    }
                }
            }
            catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:EXTENSION ERR=" + e.Message); }
        }

        /// <summary>
        /// Each known child's text is read with ReadElementContentToEndTag, which throws when the
        /// element has child elements. That field is then logged and skipped.
        /// </summary>
        private void ParseProperties(XmlReader xP)
        {
            while (xP.Read())
            {
                switch (xP.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xP.Name.ToUpper())
                        {
                            // The first Read of the subtree lands on Properties itself, which is
                            // passed over.
                            case "PROPERTIES": break;
                            // A repeated element overwrites the value read before it. A failed
                            // read keeps the earlier value.
                            case "DISPLAYNAME":
                                try { manifest.properties.DisplayName = ReadElementContentToEndTag(xP); }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Properties.DisplayName ERR=" + e.Message); }    
                                break;
                            case "PUBLISHERDISPLAYNAME":
                                try{ manifest.properties.PublisherDisplayName = ReadElementContentToEndTag(xP); }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Properties.PublisherDisplayName ERR=" + e.Message); }    
                                break;
                            case "DESCRIPTION":
                                try { manifest.properties.Description = ReadElementContentToEndTag(xP); }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Properties.Description ERR=" + e.Message); }    
                                break;
                            case "LOGO":
                                try { manifest.properties.Logo = ReadElementContentToEndTag(xP); }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Properties.Logo ERR=" + e.Message); }    
                                break;
                            // Only this field also accepts the appv: prefix. The four fields above
                            // must be unprefixed.
                            case "APPVPACKAGEDESCRIPTION":
                            case "APPV:APPVPACKAGEDESCRIPTION":
                                try { manifest.properties.AppVPackageDescription = ReadElementContentToEndTag(xP); }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Properties.PackageDescription ERR=" + e.Message); }    
                                break;
                            // An unknown child is logged at level 11 but not consumed, so its own
                            // children are visited and logged as unknown too.
                            default:
                                Unknown4Debug(xP.Name);
                                ManifestDebugToLog(11, "AppXManifest:Properties Unknown element=" + xP.Name);
                                break;
                        }
                        break;
                    case XmlNodeType.Attribute:break;
                    case XmlNodeType.Text: break;
                    case XmlNodeType.CDATA: break;
                    case XmlNodeType.EntityReference: break;
                    case XmlNodeType.Entity: break;
                    case XmlNodeType.ProcessingInstruction: break;
                    case XmlNodeType.Comment: break;
                    case XmlNodeType.Document: break;
                    case XmlNodeType.DocumentType: break;
                    case XmlNodeType.DocumentFragment: break;
                    case XmlNodeType.Notation: break;
                    case XmlNodeType.Whitespace: break;
                    case XmlNodeType.SignificantWhitespace: break;
                    case XmlNodeType.EndElement: break;
                    case XmlNodeType.EndEntity: break;
                    case XmlNodeType.XmlDeclaration: break;
                    default:
                        Unknown4DebugType(xP.NodeType.ToString());
                        break;
                }
            }
        }
        private void ParseResources(XmlReader xR)
        {
            while (xR.Read())
            {
                switch (xR.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xR.Name.ToUpper())
                        {
                            case "RESOURCES":
                                break;
                            // Only the Language attribute is kept. Each Resource with attributes
                            // overwrites it, so with several Resource elements the last one wins.
                            // A Resource without a Language attribute stores null, and one with no
                            // attributes at all leaves the value unchanged.
                            case "RESOURCE":
                                if (!xR.HasAttributes) break;
                                try { manifest.resources.Language = xR.GetAttribute("Language");  }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Resources.Language ERR=" + e.Message); }    
                                break;
                            default:
                                Unknown4Debug(xR.Name);
                                ManifestDebugToLog(11, "AppXManifest:Resources Unknown element=" + xR.Name);
                                break;
                        }
                        break;
                    case XmlNodeType.Attribute: break;
                    case XmlNodeType.Text: break;
                    case XmlNodeType.CDATA: break;
                    case XmlNodeType.EntityReference: break;
                    case XmlNodeType.Entity: break;
                    case XmlNodeType.ProcessingInstruction: break;
                    case XmlNodeType.Comment: break;
                    case XmlNodeType.Document: break;
                    case XmlNodeType.DocumentType: break;
                    case XmlNodeType.DocumentFragment: break;
                    case XmlNodeType.Notation: break;
                    case XmlNodeType.Whitespace: break;
                    case XmlNodeType.SignificantWhitespace: break;
                    case XmlNodeType.EndElement: break;
                    case XmlNodeType.EndEntity: break;
                    case XmlNodeType.XmlDeclaration: break;
                    default:
                        Unknown4DebugType(xR.NodeType.ToString());
                        break;
                }
            }
        }
        private void ParsePrerequisites(XmlReader xP)
        {
            while (xP.Read())
            {
                switch (xP.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xP.Name.ToUpper())
                        {
                            case "PREREQUISITES":
                                break;
                            // Both version fields are stored as raw text with no version parsing.
                            case "OSMINVERSION":
                                try { manifest.prerequisites.OsMinVersion = ReadElementContentToEndTag(xP); }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Prerequisites.OsMinVersion ERR=" + e.Message); }
                                break;
                            case "OSMAXVERSIONTESTED":
                                try { manifest.prerequisites.OsMaxVersionTested = ReadElementContentToEndTag(xP);}
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Prerequisites.OsMaxVersionTested ERR=" + e.Message); }
                                break;
                            case "TARGETOSES":
                            case "APPV:TARGETOSES":
                                // AllOsAreOK is set true just before ParseOses, and ParseThisOS
                                // clears it on each recognised OS string. It therefore ends true
                                // only when no listed string is recognised. ReadSubtree hands the
                                // whole TargetOSes element to ParseOses, so its TargetOS children
                                // never reach this switch.
                                try{
                                if (xP.HasAttributes)
                                {
                                    // The comparison is exact and case-sensitive. Only "x64" sets
                                    // SequencedOnX64, and any other value, "X64" included, leaves
                                    // the flag as it was.
                                    string arch = xP.GetAttribute("SequencingStationProcessorArchitecture");
                                    if (arch != null && arch.Equals("x64")) manifest.prerequisites.SequencedOnX64 = true;
                                }
                                // this will allow the Prerequisites to have no <TargetOSes> child node
                                // cause we will skip the parse if not found in manifest and assume all os is compatible
                                try { manifest.prerequisites.AllOsAreOK = true; ParseOses(xP.ReadSubtree());  }
                                catch { manifest.prerequisites.AllOsAreOK=true;  /* do nothing, we will keep default true */ }
                                }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Prerequisites.TargetOses ERR=" + e.Message); }    
                                break;
                            default:
                                Unknown4Debug(xP.Name);
                                ManifestDebugToLog(11, "AppXManifest:Prerequisites Unknown element=" + xP.Name);
                                break;
                        }
                        break;
                    case XmlNodeType.Attribute: break;
                    case XmlNodeType.Text: break;
                    case XmlNodeType.CDATA: break;
                    case XmlNodeType.EntityReference: break;
                    case XmlNodeType.Entity: break;
                    case XmlNodeType.ProcessingInstruction: break;
                    case XmlNodeType.Comment: break;
                    case XmlNodeType.Document: break;
                    case XmlNodeType.DocumentType: break;
                    case XmlNodeType.DocumentFragment: break;
                    case XmlNodeType.Notation: break;
                    case XmlNodeType.Whitespace: break;
                    case XmlNodeType.SignificantWhitespace: break;
                    case XmlNodeType.EndElement: break;
                    case XmlNodeType.EndEntity: break;
                    case XmlNodeType.XmlDeclaration: break;
                    default:
                        Unknown4DebugType(xP.NodeType.ToString());
                        break;
                }
            }
        }
        /// <summary>
        /// Collects the OS strings of one TargetOSes subtree. Each TargetOS element's text goes to
        /// ParseThisOS, which records it. A TargetOS that fails to read is logged at level 10 and
        /// reading goes on with the next node.
        /// </summary>
        private void ParseOses(XmlReader xP)
        {
            while (xP.Read())
            {
                switch (xP.NodeType)
                {
                    case XmlNodeType.Attribute:
                        string att = xP.GetAttribute("SequencingStationProcessorArchitecture");
                        if (att.ToUpper().Equals("X64"))
                        {
                            manifest.prerequisites.SequencedOnX64 = true;
                            break;
                        };
                        if (att.ToUpper().Equals("X86"))
                        {
                            manifest.prerequisites.SequencedOnX64 = false;
                            break;
                        };
                        break;

                    case XmlNodeType.Element:
                        switch (xP.Name.ToUpper())
                        {
                            // The first Read of the subtree lands on the TargetOSes element
                            // itself, which is passed over.
                            case "TARGETOSES":
                            case "APPV:TARGETOSES":
                                break;
                            case "TARGETOS":
                            case "APPV:TARGETOS":
                                // ReadElementContentToEndTag leaves the reader on the end tag.
                                // The next Read therefore lands on the following sibling, and the
                                // element's text is not seen a second time by the Text branch.
                                try { String val = ReadElementContentToEndTag(xP);  ParseThisOS(val); }
                                catch (Exception e) { ManifestDebugToLog(10, "AppXManifest:Prerequisites.TargetOS ERR=" + e.Message); }
                                break;
                            // An unknown child is logged but not consumed, so text inside it
                            // reaches the Text branch below and is still tried as an OS string.
                            default:
                                Unknown4Debug(xP.Name);
                                ManifestDebugToLog(11, "AppXManifest:Prerequisites.TargetOses Unknown element=" + xP.Name);
                                break;
                        }
                        break;
                    // Text placed directly in TargetOSes is also treated as an OS string.
                    // Whitespace between TargetOS elements arrives as Whitespace nodes rather than
                    // Text, so it never reaches ParseThisOS.
                    case XmlNodeType.Text:
                        ParseThisOS(xP.ReadContentAsString());
                        break;
                    case XmlNodeType.CDATA: break;
                    case XmlNodeType.EntityReference: break;
                    case XmlNodeType.Entity: break;
                    case XmlNodeType.ProcessingInstruction: break;
                    case XmlNodeType.Comment: break;
                    case XmlNodeType.Document: break;
                    case XmlNodeType.DocumentType: break;
                    case XmlNodeType.DocumentFragment: break;
                    case XmlNodeType.Notation: break;
                    case XmlNodeType.Whitespace: break;
                    case XmlNodeType.SignificantWhitespace: break;
                    case XmlNodeType.EndElement: break;
                    case XmlNodeType.EndEntity: break;
                    case XmlNodeType.XmlDeclaration: break;
                    default:
                        Unknown4DebugType(xP.NodeType.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Records one OS string. The list object is created on the first call and reused
        /// afterwards, so flags from several TargetOS entries accumulate. Each known string clears
        /// AllOsAreOK and sets one flag, in targetsX86 for the _X86 strings or targetsX64 for the
        /// _X64 ones. An unknown string is logged at level 11 and changes nothing.
        /// </summary>
        private void ParseThisOS(String val)
        {
            if (manifest.prerequisites.targetOsList == null)
                manifest.prerequisites.targetOsList = new TargetOsList();

            // Matching is on the upper-cased string, so letter case in the manifest does not
            // matter.
            switch (val.ToUpper())
            {
                case "WINDOWSSERVER_6.0_X86":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX86.Server2008 = true;
                    break;
                case "WINDOWSCLIENT_6.0_X86":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX86.Vista = true;
                    break;
                case "WINDOWSCLIENT_6.1_X86":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX86.Windows7 = true;
                    break;
                case "WINDOWSCLIENT_6.2_X86":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX86.Windows8 = true;
                    break;
                case "WINDOWSCLIENT_6.3_X86":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX86.Windows81 = true;
                    break;
                
                case "WINDOWSSERVER_6.0_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Server2008 = true;
                    break;
                case "WINDOWSCLIENT_6.0_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Vista = true;
                    break;
                case "WINDOWSSERVER_6.1_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Server2008R2 = true;
                    break;
                // Example: "windowsclient_6.1_x64" upper-cases to this case, so AllOsAreOK becomes
                // false and targetsX64.Windows7 becomes true. Other flags already set are kept.
                case "WINDOWSCLIENT_6.1_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Windows7 = true;
                    break;
                case "WINDOWSSERVER_6.2_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Server2012 = true;
                    break;
                case "WINDOWSSERVER_6.3_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Server2012R2 = true;
                    break;
                case "WINDOWSCLIENT_6.2_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Windows8 = true;
                    break;
                case "WINDOWSCLIENT_6.3_X64":
                    manifest.prerequisites.AllOsAreOK = false;
                    manifest.prerequisites.targetOsList.targetsX64.Windows81 = true;
                    break;
                default:
                    Unknown4Debug(val);
                    ManifestDebugToLog(11, "AppXManifest:Prerequisites Unknown OS=" + val);
                    break;
            }
        }

        private void ParseAssetIntelligenceProperties(XmlReader xA)
        {
            // A fresh object replaces any earlier one, so if the document holds two such blocks
            // only the second survives. Every value, VersionMajor and InstallDate included, is
            // kept as raw text.
            manifest.AssetIntelligence = new AssetIntelligenceProperties();
            while (xA.Read())
            {
                switch (xA.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xA.Name.ToUpper())
                        {
                            case "ASSETINTELLIGENCEPROPERTIES":
                                break;
                            case "APPV:ASSETINTELLIGENCEPROPERTIES":
                                break;
                            case "SOFTWARECODE":
                            case "APPV:SOFTWARECODE":
                                // Each field's failed read is dropped with no log line, unlike the
                                // other sections, and leaves that field unset.
                                try { manifest.AssetIntelligence.SoftwareCode = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "PRODUCTNAME":
                            case "APPV:PRODUCTNAME":
                                try { manifest.AssetIntelligence.ProductName = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "PRODUCTVERSION":
                            case "APPV:PRODUCTVERSION":
                                try { manifest.AssetIntelligence.ProductVersion = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "PUBLISHER":
                            case "APPV:PUBLISHER":
                                try { manifest.AssetIntelligence.Publisher = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "PRODUCTID":
                            case "APPV:PRODUCTID":
                                try { manifest.AssetIntelligence.ProductID = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "LANGUAGE":
                            case "APPV:LANGUAGE":
                                try { manifest.AssetIntelligence.Language = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "CHANNELCODE":
                            case "APPV:CHANNELCODE":
                                try { manifest.AssetIntelligence.ChannelCode = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "INSTALLDATE":
                            case "APPV:INSTALLDATE":
                                try { manifest.AssetIntelligence.InstallDate = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "REGISTEREDUSER":
                            case "APPV:REGISTEREDUSER":
                                try { manifest.AssetIntelligence.RegisteredUser = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "INSTALLEDLOCATION":
                            case "APPV:INSTALLEDLOCATION":
                                try { manifest.AssetIntelligence.InstalledLocation = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "CM_DSLID":
                            case "APPV:CM_DSLID":
                                try { manifest.AssetIntelligence.CM_DSLID = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "VERSIONMAJOR":
                            case "APPV:VERSIONMAJOR":
                                try { manifest.AssetIntelligence.VersionMajor = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "VERSIONMINOR":
                            case "APPV:VERSIONMINOR":
                                try { manifest.AssetIntelligence.VersionMinor = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "SERVICEPACK":
                            case "APPV:SERVICEPACK":
                                try { manifest.AssetIntelligence.ServicePack = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "UPGRADECODE":
                            case "APPV:UPGRADECODE":
                                try { manifest.AssetIntelligence.UpgradeCode = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            case "OSCOMPONENT":
                            case "APPV:OSCOMPONENT":
                                try { manifest.AssetIntelligence.OsComponent = ReadElementContentToEndTag(xA); }
                                catch { }
                                break;
                            // An unknown child is logged at level 11 but not consumed, so its own
                            // children are visited and logged as unknown too.
                            default:
                                Unknown4Debug(xA.Name);
                                ManifestDebugToLog(11, "AppXManifest:AssetIntelligenceProperties Unknown element=" + xA.Name); 
                                break;
                        }
                        break;
                    case XmlNodeType.Attribute: break;
                    case XmlNodeType.Text: break;
                    case XmlNodeType.CDATA: break;
                    case XmlNodeType.EntityReference: break;
                    case XmlNodeType.Entity: break;
                    case XmlNodeType.ProcessingInstruction: break;
                    case XmlNodeType.Comment: break;
                    case XmlNodeType.Document: break;
                    case XmlNodeType.DocumentType: break;
                    case XmlNodeType.DocumentFragment: break;
                    case XmlNodeType.Notation: break;
                    case XmlNodeType.Whitespace: break;
                    case XmlNodeType.SignificantWhitespace: break;
                    case XmlNodeType.EndElement: break;
                    case XmlNodeType.EndEntity: break;
                    case XmlNodeType.XmlDeclaration: break;
                    default:
                        Unknown4DebugType(xA.NodeType.ToString()); 
                        break;
                }
            }
        }

        private void ParseApplications(XmlReader xA)
        {
            // This loop has no try/catch. An exception from ParseAnApplication leaves the method
            // and is logged by the constructor as an Applications error, and later Application
            // elements of the block are not passed to ParseAnApplication.
            while (xA.Read())
            {
                switch (xA.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xA.Name.ToUpper())
                        {
                            case "APPV:APPLICATIONS":
                            case "APPLICATIONS":
                                break;
                            case "APPLICATION":
                                 // ReadSubtree hands the whole Application element to
                                 // ParseAnApplication, so its children never reach this switch.
                                 // Results are appended in document order.
                                 Application app = ParseAnApplication(xA.ReadSubtree());
                                // A null result is dropped without a log line.
                                if (app == null) break;
                                manifest.Applications.Add(app);
                                break;
                            default:
                                Unknown4Debug(xA.Name);
                                ManifestDebugToLog(11, "AppXManifest:Applications Unknown element=" + xA.Name);
                                break;
                        }
                        break;
                    case XmlNodeType.Attribute: break;
                    case XmlNodeType.Text: break;
                    case XmlNodeType.CDATA: break;
                    case XmlNodeType.EntityReference: break;
                    case XmlNodeType.Entity: break;
                    case XmlNodeType.ProcessingInstruction: break;
                    case XmlNodeType.Comment: break;
                    case XmlNodeType.Document: break;
                    case XmlNodeType.DocumentType: break;
                    case XmlNodeType.DocumentFragment: break;
                    case XmlNodeType.Notation: break;
                    case XmlNodeType.Whitespace: break;
                    case XmlNodeType.SignificantWhitespace: break;
                    case XmlNodeType.EndElement: break;
                    case XmlNodeType.EndEntity: break;
                    case XmlNodeType.XmlDeclaration: break;
                    default:
                        Unknown4DebugType(xA.NodeType.ToString());
                        break;
                }
            }
        }
    }
}
