/*
 * Reads the COM parts of an App-V manifest into the objects of LookAtAppVFile.AppVManifest:
 * ProgIds, AppIds, type libraries, data formats, misc status and file-editing protocols. Each
 * method loops on Read() and acts only on Element nodes. It matches each element's name after
 * uppercasing, with or without an "appv:" prefix. A leaf element's text is stored through
 * ReadElementContentToEndTag, and a container element is passed through ReadSubtree to a nested
 * parser, so the call chain follows the XML nesting (type libraries to versions to libraries, or
 * ProgId to file-editing protocol to verbs). Most errors from one child are logged through
 * ManifestDebugToLog at level 10 and parsing goes on. Unknown elements go to Unknown4Debug and
 * level 11, and odd node kinds go to Unknown4DebugType.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using LookAtAppVFile.AppVManifest;

namespace LookAtAppVFile
{
    public partial class AppXManifest
    {
        /// <summary>
        /// Builds one ComProgId from a reader whose first Read lands on the ProgId element itself,
        /// as a reader from ReadSubtree does. Each recognised leaf child sets one field. If a child
        /// appears twice, the later value overwrites the earlier one. A missing child leaves its
        /// field as the new object had it, so an empty ProgId element still returns a ComProgId
        /// rather than null.
        /// </summary>
        private ComProgId ParseAComProgId(XmlReader xC)
        {
            ComProgId cp = new ComProgId();

            // <ProgId>
            //     <Name>{F65EEB80-F783-11E0-8BE5-DE084824019B}.Office-Excel14_win_al32</Name>
            //    <Description>Excel.Sheet.12</Description>
            //    <ClassID>{00020820-0000-0000-C000-000000000046}</ClassID>
            //    <CurrentVersionProgid />
            //    <InsertableObject>no</InsertableObject>
            //    <StdFileEditingProtocol>
            //        <Server>EXCEL.EXE /EMBEDDING</Server>
            //        <Verbs>
            //            <Verb>
            //                <Index>0</Index>
            //                <Value>Edit</Value>
            //            </Verb>
            //        </Verbs>
            //    </StdFileEditingProtocol>
            //</ProgId>

            while (xC.Read())
            {
                // Only Element nodes carry data. Plain whitespace and end tags are passed over.
                // Significant whitespace and any other node kind, such as text, comments or CDATA,
                // are reported through Unknown4DebugType, so odd input shows up in debug output
                // without stopping the parse.
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        // Names are uppercased before matching, so "ProgId", "PROGID" and "progid"
                        // reach the same case. Name includes any prefix, so "appv:Name" matches
                        // only the APPV: variants, and any other prefix falls to the default case.
                        switch (xC.Name.ToUpper())
                        {
                            // The ProgId wrapper is the first node the subtree reader returns. It
                            // is matched here only so that it is not logged as unknown, and the
                            // loop then steps down into its children.
                            case "PROGID":
                            case "APPV:PROGID":
                                break;

                            case "NAME":
                            case "APPV:NAME":
                                // If ReadElementContentToEndTag throws, name keeps its previous
                                // value. Only the message is logged, and the loop carries on with
                                // the next node.
                                try
                                {
                                    cp.name = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.Name ERR=" + e.Message);
                                }
                                break;

                            case "DESCRIPTION":
                            case "APPV:DESCRIPTION":
                                try
                                {
                                    cp.description= ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.Description ERR=" + e.Message);
                                }
                                break;

                            case "CLASSID":               
                            case "APPV:CLASSID":
                                try
                                {
                                    // {xxx} 
                                    cp.classid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.ClassId ERR=" + e.Message);
                                }
                                break;

                            case "CURRENTVERSIONPROGID":
                            case "APPV:CURRENTVERSIONPROGID":
                                // An empty CurrentVersionProgid element, as in the sample, still
                                // goes through ReadElementContentToEndTag; the field gets whatever
                                // that helper returns for an element with no content.
                                try
                                {
                                    cp.currentversionprogid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.CurrentVersionProgid ERR=" + e.Message);
                                }
                                break;

                            case "INSERTABLEOBJECT":
                            case "APPV:INSERTABLEOBJECT":
                                try
                                {
                                    cp.insertableobject = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.InsertableObject ERR=" + e.Message);
                                }
                                break;

                            case "STDFILEEDITINGPROTOCOL":
                            case "APPV:STDFILEEDITINGPROTOCOL":
                                // ReadSubtree gives the nested parser a reader limited to
                                // StdFileEditingProtocol and its descendants. Its Server, Verbs
                                // and each Verb's Index and Value are therefore handled there and
                                // never reach this switch. The loop then goes on past the protocol
                                // element.
                                try
                                {
                                    cp.StdFileEditingProtocol = ParseComStdFileEditingProtocol(xC.ReadSubtree());
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.StdFileEditingProtocol ERR=" + e.Message);
                                }
                                break;

                            // An unlisted child element is recorded and logged at level 11, but
                            // its content is not skipped. The following Reads step into its
                            // children, which are matched by name like any other element; for
                            // example, a Name inside such an element would be stored as the
                            // ProgId's name.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.ProgId Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    // Significant whitespace appears, for example, inside an xml:space="preserve"
                    // scope. It is logged as an unexpected node type rather than ignored like
                    // ordinary whitespace.
                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    // End tags need no action. The loop ends when Read returns false at the end of
                    // the subtree.
                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Returned whether or not any child was found, so callers always receive a ComProgId,
            // possibly with unset fields.
            return (cp);
        }

        /// <summary>
        /// Collects every AppId element under an AppIds wrapper into a new list, in document order,
        /// with each one read by ParseAComAppId from its own subtree reader. An AppIds element
        /// without AppId children gives an empty list, never null. An AppId that throws is logged
        /// and left out, and the AppIds after it are still read.
        /// </summary>
        private List<ComAppId> ParseComAppIds(XmlReader xC)
        {
            List<ComAppId> cal = new List<ComAppId>();

            // <AppId>
            //     <Name>{63992FA5-19B6-43C9-A492-7B5A9E6C41CE}.PlantLayout.6</Name>
            //     <RunAs></RunAs>
            // </AppId>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // AppIds is the subtree's first node. Matching it keeps it out of the
                            // unknown-element log and lets Read step down to its AppId children.
                            case "APPIDS":
                            case "APPV:APPIDS":
                                break;
                            case "APPID":
                            case "APPV:APPID":
                                try
                                {
                                    // The null check matters only if ParseAComAppId returns
                                    // null, and it always returns an object.
                                    ComAppId ca = ParseAComAppId(xC.ReadSubtree());
                                    if (ca != null)
                                    {
                                        cal.Add(ca);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.AppId ERR=" + e.Message);
                                }
                                break;

                            // Unknown children are logged but not skipped. An AppId nested inside
                            // one is still reached by later Reads and parsed as usual.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.AppIds Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Empty when no AppId element was parsed successfully.
            return (cal);

        }

        /// <summary>
        /// Fills one ComAppId: the Name text goes to name, the RunAs text to runas, and text
        /// written directly inside the AppId element goes to appid. With the sample, name holds the
        /// Name string and runas holds whatever ReadElementContentToEndTag gives for the empty
        /// RunAs. The object is returned even when no child is present.
        /// </summary>
        private ComAppId ParseAComAppId(XmlReader xC)
        {
            ComAppId ca = new ComAppId();

            // <AppId>
            //     <Name>{63992FA5-19B6-43C9-A492-7B5A9E6C41CE}.PlantLayout.6</Name>
            //     <RunAs></RunAs>
            // </AppId>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The AppId wrapper is the first node of the subtree and is skipped so
                            // that its children are read.
                            case "APPID":
                            case "APPV:APPID":
                                break;

                            case "NAME":
                            case "APPV:NAME":
                                try
                                {
                                    ca.name = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e )
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.AppId.Name ERR=" + e.Message);
                                }
                                break;

                            case "RUNAS":
                            case "APPV:RUNAS":
                                try
                                {
                                    ca.runas = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.AppId.RunAs ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.AppId Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    // This is the only parser in the file with a Text case. Text sitting directly
                    // in the AppId element, for example <AppId>{X}</AppId>, is stored in appid. In
                    // the other parsers such a node would go to the default case and only be
                    // logged.
                    case XmlNodeType.Text:
                        try
                        {
                            ca.appid = xC.ReadContentAsString();       // <MI's appv: files do not write starting tag for <AppId>
                        }
                        catch
                        {

                        }
                        break;


                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Returned with whichever of name, runas and appid were found.
            return (ca);
        }

        /// <summary>
        /// Walks a TypeLibraries container and returns one ComTypeLibrary per TypeLibrary element,
        /// in document order, each read from its own subtree by ParseAnComTypeLibrary. Elements
        /// this method does not recognise are logged but not skipped. A TypeLibrary nested one
        /// level deeper, inside an unknown wrapper, is therefore still found.
        /// </summary>
        private List<ComTypeLibrary> ParseATypeLibraries(XmlReader xC)
        {
            List<ComTypeLibrary> ctl = new List<ComTypeLibrary>();

            // <TypeLibraries>
            //     <TypeLibrary>
            //         <TypeLibraryId>{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}</TypeLibraryId>
            //         <Versions>
            //             <Version>
            //                 <VersionNumber>3.14</VersionNumber>
            //                 <Name>Microsoft Office 14.0 Object Library</Name>
            //                 <Flags />
            //                 <HelpDirectory />
            //                 <Libraries>
            //                     <Library>
            //                         <Index>0</Index>
            //                         <Win32>@oleaut32.dll,-2056</Win32>
            //                         <Win64>@oleaut32.dll,-2057</Win64>
            //                     </Library>
            //                 </Libraries>
            //             </Version>
            //         </Versions>
            //         <Version>3.14</Version>
            //     </TypeLibrary>
            // </TypeLibraries>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // Matching Interface keeps it out of the unknown-element log. Its
                            // content is not skipped either, so any TypeLibraries or TypeLibrary
                            // elements inside it are collected on the following Reads. Other
                            // children of Interface fall to the default case.
                            case "INTERFACE":               // <!-- Also encountered in the com.xml file used with V3 Excel 2019 SP1.. -. GEt past that element that is incorrectly nested. Drop down into TypeLibraries 
                            case "APPV:INTERFACE":
                                break;

                            // The wrapper, or one found under Interface, needs no action of its
                            // own; only its TypeLibrary children produce entries.
                            case "TYPELIBRARIES":
                            case "APPV:TYPELIBRARIES":
                                break;

                            case "TYPELIBRARY":
                            case "APPV:TYPELIBRARY":
                                try
                                {
                                    // A null result would be skipped, but ParseAnComTypeLibrary
                                    // always returns an object, so every entry that parses without
                                    // error is added.
                                    ComTypeLibrary ptl = ParseAnComTypeLibrary(xC.ReadSubtree());
                                    if (ptl != null)
                                    {
                                        ctl.Add(ptl);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.TypeLibraries.TypeLibrary ERR=" + e.Message);
                                }
                                break;

                            // Logged at level 11 and then descended into, so recognised elements
                            // inside an unknown one still count.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.TypeLibraries Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Empty rather than null when no TypeLibrary was found or all of them failed.
            return (ctl);
        }

        /// <summary>
        /// Parses one TypeLibrary. Its version list is built from the nested Versions element, and
        /// its own versionnumber comes from its Version or VersionNumber element.
        /// </summary>
        private ComTypeLibrary ParseAnComTypeLibrary(XmlReader xC)
        {
            ComTypeLibrary ctl = new ComTypeLibrary();

            // <TypeLibrary>
            //     <TypeLibraryId>{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}</TypeLibraryId>
            //     <Versions>
            //         <Version>
            //             <VersionNumber>3.14</VersionNumber>
            //             <Name>Microsoft Office 14.0 Object Library</Name>
            //             <Flags />
            //             <HelpDirectory />
            //             <Libraries>
            //                 <Library>
            //                     <Index>0</Index>
            //                     <Win32>@oleaut32.dll,-2056</Win32>
            //                     <Win64>@oleaut32.dll,-2057</Win64>
            //                 </Library>
            //             </Libraries>
            //         </Version>
            //     </Versions>
            //     <Version>3.14</Version>
            // </TypeLibrary>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The TypeLibrary wrapper is the first node of the subtree and is
                            // skipped so that its children are read.
                            case "TYPELIBRARY":
                            case "APPV:TYPELIBRARY":
                                break;

                            case "TYPELIBRARYID":
                            case "APPV:TYPELIBRARYID":
                                try
                                {
                                    ctl.TypeLibraryId = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.TypeLibraries.TypeLibraryId ERR=" + e.Message);
                                }
                                break;

                            case "VERSIONS":
                            case "APPV:VERSIONS":
                                // Versions goes to its own parser through ReadSubtree, so the
                                // Version elements inside it never reach this switch. Because of
                                // this, the VERSION case below sees only the TypeLibrary's own
                                // direct Version child.
                                try
                                {
                                    // The parser's result is a new list and is not null.
                                    List<ComTypeLibraryVersion> vl = ParseAComTypeLibraryVersions(xC.ReadSubtree());
                                    // The list is created only when there is something to add and
                                    // none exists yet. An empty Versions element leaves versions
                                    // as it was, and the foreach over the empty result then adds
                                    // nothing, so nothing is called on a null list. A second
                                    // Versions element appends to the entries of the first.
                                    if ((vl.Count > 0) && (ctl.versions == null))
                                    {
                                        ctl.versions = new List<ComTypeLibraryVersion>();
                                    }
                                    foreach (ComTypeLibraryVersion v in vl)
                                    {
                                        ctl.versions.Add(v);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.TypeLibraries.Versions ERR=" + e.Message);
                                }
                                break;

                            case "VERSION":
                            case "APPV:VERSION":
                            case "VERSIONNUMBER":
                            case "APPV:VERSIONNUMBER":
                                try
                                {
                                    // Both a direct Version element and a VersionNumber element
                                    // write versionnumber, so whichever appears last wins. In the
                                    // sample, <Version>3.14</Version> after Versions gives
                                    // versionnumber "3.14", and this is separate from the "3.14"
                                    // held by the entry inside versions.
                                    ctl.versionnumber = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.TypeLibraries.Version ERR=" + e.Message);
                                }
                                break;

                            // Any other child is logged and then descended into, so a leaf inside
                            // it whose name matches a case above, such as Version, would overwrite
                            // that field.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.TypeLibraries.Library Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Returned with whichever fields and versions were read. A TypeLibrary with no
            // children still yields an object.
            return (ctl);
        }

        /// <summary>
        /// Returns one ComTypeLibraryVersion per Version child of a Versions element, in document
        /// order, each read by ParseAnComTypeLibraryVersion from its own subtree. The result is
        /// always a new list and never null, which ParseAnComTypeLibrary relies on when it reads
        /// Count.
        /// </summary>
        private List<ComTypeLibraryVersion> ParseAComTypeLibraryVersions(XmlReader xC)
        {
            List<ComTypeLibraryVersion> cl = new List<ComTypeLibraryVersion>();

            //    <Versions>
            //        <Version>
            //            <VersionNumber>3.14</VersionNumber>
            //            <Name>Microsoft Office 14.0 Object Library</Name>
            //            <Flags />
            //            <HelpDirectory />
            //            <Libraries>
            //                <Library>
            //                    <Index>0</Index>
            //                    <Win32>@oleaut32.dll,-2056</Win32>
            //                    <Win64>@oleaut32.dll,-2057</Win64>
            //                </Library>
            //            </Libraries>
            //        </Version>
            //    </Versions>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // Versions is the subtree's first node and is skipped so that the loop
                            // steps into its Version children.
                            case "VERSIONS":
                            case "APPV:VERSIONS":
                                break;

                            case "VERSION":
                            case "APPV:VERSION":
                                try
                                {
                                    // Each Version's VersionNumber, Name, Flags, HelpDirectory and
                                    // Libraries are consumed by the subtree reader. They therefore
                                    // never reach this switch's default case to be logged as
                                    // unknown.
                                    ComTypeLibraryVersion pv = ParseAnComTypeLibraryVersion(xC.ReadSubtree());
                                    // ParseAnComTypeLibraryVersion always returns a new object, so
                                    // this check never drops an entry; a Version that throws is
                                    // left out through the catch instead.
                                    if (pv != null)
                                    {
                                        cl.Add(pv);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.TypeLibrary.Versions Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Holds one entry per Version that parsed without an exception. With the sample it
            // holds one.
            return (cl);
        }

        /// <summary>
        /// Reads one Version of a type library into four fields and an optional list of libraries.
        /// The sample gives versionnumber "3.14", name from Name, flags and helpdirectory from the
        /// empty Flags and HelpDirectory elements, and a libraries list with one entry.
        /// </summary>
        private ComTypeLibraryVersion ParseAnComTypeLibraryVersion(XmlReader xC)
        {
            ComTypeLibraryVersion pv = new ComTypeLibraryVersion();

            //        <Version>
            //            <VersionNumber>3.14</VersionNumber>
            //            <Name>Microsoft Office 14.0 Object Library</Name>
            //            <Flags />
            //            <HelpDirectory />
            //            <Libraries>
            //                <Library>
            //                    <Index>0</Index>
            //                    <Win32>@oleaut32.dll,-2056</Win32>
            //                    <Win64>@oleaut32.dll,-2057</Win64>
            //                </Library>
            //            </Libraries>
            //        </Version>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The Version wrapper is the first node of the subtree and is skipped
                            // so that its children are read.
                            case "VERSION":
                            case "APPV:VERSION":
                                break;

                            case "VERSIONNUMBER":
                            case "APPV:VERSIONNUMBER":
                                try
                                {
                                    pv.versionnumber = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.VersionNumber ERR=" + e.Message);
                                }
                                break;

                            case "NAME":
                            case "APPV:NAME":
                                try
                                {
                                    pv.name = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.Name ERR=" + e.Message);
                                }
                                break;

                            case "FLAGS":
                            case "APPV:FLAGS":
                                try
                                {
                                    // An empty element such as <Flags /> is still passed to
                                    // ReadElementContentToEndTag, so flags receives whatever that
                                    // helper returns for no content.
                                    pv.flags = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.Flags ERR=" + e.Message);
                                }
                                break;

                            case "HELPDIRECTORY":
                            case "APPV:HELPDIRECTORY":
                                try
                                {
                                    pv.helpdirectory = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.HelpDirectory ERR=" + e.Message);
                                }
                                break;

                            case "LIBRARIES":
                            case "APPV:LIBRARIES":
                                try
                                {
                                    // Libraries is parsed through its own subtree, so each
                                    // Library's Index, Win32 and Win64 never reach this switch. An
                                    // Index here would otherwise fall to the default case and be
                                    // logged.
                                    List<ComTypeLibraryVersionLibrary> ll = ParseComTypeLibraryLibraries(xC.ReadSubtree());
                                    // The libraries list is created only for a non-empty result
                                    // when none exists yet. Otherwise entries are appended, and an
                                    // empty result adds nothing. With the sample, libraries ends
                                    // with one entry.
                                    if (ll.Count > 0 && pv.libraries == null)
                                    {
                                        pv.libraries = new List<ComTypeLibraryVersionLibrary>();
                                    }
                                    foreach (ComTypeLibraryVersionLibrary l in ll)
                                    {
                                        pv.libraries.Add(l);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.VersionNumber ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.TypeLibrary.Version Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }
            // Returned with whichever fields were read, even when a child failed and was logged.
            return (pv);
        }


        /// <summary>
        /// Returns one ComTypeLibraryVersionLibrary per Library child, in document order; the
        /// sample yields a single entry. The result is a new list, empty when there are no Library
        /// elements, and never null.
        /// </summary>
        private List<ComTypeLibraryVersionLibrary> ParseComTypeLibraryLibraries(XmlReader xC)
        {
            List<ComTypeLibraryVersionLibrary> ll = new List<ComTypeLibraryVersionLibrary>();

            //            <Libraries>
            //                <Library>
            //                    <Index>0</Index>
            //                    <Win32>@oleaut32.dll,-2056</Win32>
            //                    <Win64>@oleaut32.dll,-2057</Win64>
            //                </Library>
            //            </Libraries>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // Libraries is the subtree's first node and is skipped so that its
                            // Library children are read.
                            case "LIBRARIES":
                            case "APPV:LIBRARIES":
                                break;

                            case "LIBRARY":
                            case "APPV:LIBRARY":
                                try
                                {
                                    // Each Library gets its own subtree reader, so its Index,
                                    // Win32 and Win64 are read only by
                                    // ParseAnComTypeLibraryLibrary.
                                    ComTypeLibraryVersionLibrary tll = ParseAnComTypeLibraryLibrary(xC.ReadSubtree());
                                    // The called parser always returns an object, so every Library
                                    // that does not throw is added.
                                    if (tll != null)
                                    {
                                        ll.Add(tll);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.Library ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.TypeLibrary.Version.Libraries Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            return (ll);
        }

        /// <summary>
        /// Reads one Library's Index, Win32 and Win64 exactly as ReadElementContentToEndTag returns
        /// them, with no numeric parsing or range check. The sample's Win32 and Win64 values are
        /// kept whole, with the leading "@" and the trailing comma part. A repeated child
        /// overwrites the earlier value.
        /// </summary>
        private ComTypeLibraryVersionLibrary ParseAnComTypeLibraryLibrary(XmlReader xC)
        {
            ComTypeLibraryVersionLibrary tvl = new ComTypeLibraryVersionLibrary();

            //              <Library>
            //                    <Index>0</Index>
            //                    <Win32>@oleaut32.dll,-2056</Win32>
            //                    <Win64>@oleaut32.dll,-2057</Win64>
            //               </Library>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The Library wrapper is the first node of the subtree and is skipped
                            // so that its children are read.
                            case "LIBRARY":
                            case "APPV:LIBRARY":
                                break;

                            case "INDEX":
                            case "APPV:INDEX":
                                try
                                {
                                    tvl.index = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.Library.Index ERR=" + e.Message);
                                }
                                break;

                            case "WIN32":
                            case "APPV:WIN32":
                                try
                                {
                                    tvl.win32 = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.Library.Win32 ERR=" + e.Message);
                                }
                                break;

                            case "WIN64":
                            case "APPV:WIN64":
                                try
                                {
                                    tvl.win64 = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.TypeLibrary.Version.Library.Win64 ERR=" + e.Message);
                                }
                                break;
                            // Unrecognised children are logged at level 11. Their content is not
                            // skipped, so the following Reads step into any children they have.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.TypeLibrary.Version.Libraries.Library Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }
            // Returned with whichever of index, win32 and win64 were found.
            return (tvl);
        }
        
        /// <summary>
        /// Reads a DataFormat into its Default text and a list of ComFormat entries. In the sample,
        /// Default is "0" and FormatsList ends with four entries, indexes 0 to 3 with values -4126,
        /// -4110, 3 and 3, kept in document order.
        /// </summary>
        private ComDataFormat ParseCommDataFormat(XmlReader xC)
        {
            ComDataFormat df = new ComDataFormat();

            // <DataFormat>
            //     <Default>0</Default>
            //     <Formats>
            //         <Format>
            //             <Index>0</Index>
            //             <Value>-4126</Value>
            //         </Format>
            //         <Format>
            //             <Index>1</Index>
            //             <Value>-4110</Value>
            //         </Format>
            //         <Format>
            //             <Index>2</Index>
            //             <Value>3</Value>
            //         </Format>
            //         <Format>
            //             <Index>3</Index>
            //             <Value>3</Value>
            //         </Format>
            //     </Formats>
            // </DataFormat>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The DataFormat wrapper is the first node of the subtree and is
                            // skipped so that its children are read.
                            case "DATAFORMAT":
                            case "APPV:DATAFORMAT":
                                break;

                            case "DEFAULT":
                            case "APPV:DEFAULT":
                                {
                                    // Unlike the other fields in this file, Default has no
                                    // try/catch. An exception from ReadElementContentToEndTag
                                    // leaves this method and reaches the caller instead of being
                                    // logged, and the partly built DataFormat is not returned.
                                    df.Default = ReadElementContentToEndTag(xC);
                                }
                                break;

                            case "FORMATS":
                            case "APPV:FORMATS":
                                try
                                {
                                    List<ComFormat> f = ParseComFormats(xC.ReadSubtree());
                                    // FormatsList is created only for a non-empty result when none
                                    // exists yet. A second Formats element appends to the first,
                                    // and an empty one changes nothing.
                                    if (f.Count > 0 && df.FormatsList == null)
                                    {
                                        df.FormatsList = new List<ComFormat>();
                                    }
                                    foreach (ComFormat item in f)
                                    {
                                        df.FormatsList.Add(item);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.DataFormat.Formats ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.DataFormat Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }
            // Returned with Default and FormatsList as far as they were read.
            return (df);
        }

        /// <summary>
        /// Returns one ComFormat per Format child of Formats, in document order. Index values are
        /// not checked for gaps, order or duplicates, so two Format elements with Index 3 both
        /// produce entries. The list is new, empty when there are no Format elements, and never
        /// null.
        /// </summary>
        private List<ComFormat> ParseComFormats(XmlReader xC)
        {
            List<ComFormat> cfl = new List<ComFormat>();

            //    <Formats>
            //         <Format>
            //             <Index>0</Index>
            //             <Value>-4126</Value>
            //         </Format>
            //         <Format>
            //             <Index>1</Index>
            //             <Value>-4110</Value>
            //         </Format>
            //         <Format>
            //             <Index>2</Index>
            //             <Value>3</Value>
            //         </Format>
            //         <Format>
            //             <Index>3</Index>
            //             <Value>3</Value>
            //         </Format>
            //    </Formats>
            //</DataFormat>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // Formats is the subtree's first node and is skipped so that its
                            // Format children are read.
                            case "FORMATS":
                            case "APPV:FORMATS":
                                break;

                            case "FORMAT":
                            case "APPV:FORMAT":
                                try
                                {
                                    ComFormat cf = ParseAComFormat(xC.ReadSubtree());
                                    // Every parsed Format is added without a null check.
                                    // ParseAComFormat always returns an object, so an element with no
                                    // Index or Value still adds an entry with those fields unset.
                                    cfl.Add(cf);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.DataFormat.Formats.Format ERR=" + e.Message);
                                }
                                break;

                            // Any other child of Formats is logged and then descended into, so a
                            // Format nested inside it would still be added.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.DataFormat.Formats Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }
            // Holds one entry per Format that did not throw. The sample gives four.
            return (cfl);
        }

        /// <summary>
        /// Reads one Format's Index and Value exactly as returned by ReadElementContentToEndTag.
        /// The sample's first Format gives index from "0" and value from "-4126". A repeated child
        /// overwrites the earlier value, and a missing one leaves its field unset.
        /// </summary>
        private ComFormat ParseAComFormat(XmlReader xC)
        {
            ComFormat cf = new ComFormat();

            // <Format>
            //     <Index>0</Index>
            //     <Value>-4126</Value>
            // </Format>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The Format wrapper is the first node of the subtree and is skipped
                            // so that its children are read.
                            case "FORMAT":
                            case "APPV:FORMAT":
                                break;

                            case "INDEX":
                            case "APPV:INDEX":
                                try
                                {
                                    cf.index = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.DataFormat.Format.Index ERR=" + e.Message);
                                }
                                break;

                            case "VALUE":
                            case "APPV:VALUE":
                                try
                                {
                                    cf.value = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.DataFormat.Format.Value ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.DataFormat.Format Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }
            // Returned even when neither Index nor Value was present.
            return (cf);
        }

        /// <summary>
        /// Reads a MiscStatus into its Default text and an AspectList built by ParseComAspectLists.
        /// The sample gives Default "131473" and three aspects, with indexes 1, 2 and 4. Indexes
        /// are kept as given, without any check for gaps.
        /// </summary>
        private ComMiscStatus ParseComMiscStatus(XmlReader xC)
        {
            ComMiscStatus ms = new ComMiscStatus();

            // <MiscStatus>
            //     <Default>131473</Default>
            //     <AspectList>
            //         <Aspect>
            //             <Index>1</Index>
            //             <Value>385</Value>
            //         </Aspect>
            //         <Aspect>
            //             <Index>2</Index>
            //             <Value>385</Value>
            //         </Aspect>
            //         <Aspect>
            //             <Index>4</Index>
            //             <Value>385</Value>
            //         </Aspect>
            //     </AspectList>
            // </MiscStatus>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The MiscStatus wrapper is the first node of the subtree and is
                            // skipped so that its children are read.
                            case "MISCSTATUS":
                            case "APPV:MISCSTATUS":
                                break;

                            case "DEFAULT":
                            case "APPV:DEFAULT":
                                // Unlike the DataFormat parser's Default, this one is wrapped in
                                // try/catch. A failure is logged and Default keeps its previous
                                // value.
                                try
                                {
                                    ms.Default = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.MiscStatus.Default ERR=" + e.Message);
                                }
                                break;

                            case "ASPECTLIST":
                            case "APPV:ASPECTLIST":
                                try
                                {
                                    // ParseComAspectLists always returns a list, never null, so
                                    // Count is read on the result without a check.
                                    List<ComAspect> l = ParseComAspectLists(xC.ReadSubtree());
                                    // AspectList is created only when the result has entries and
                                    // none exists yet. Otherwise the aspects are appended, and an
                                    // empty result adds nothing. With the sample, AspectList ends
                                    // with three entries.
                                    if (l.Count > 0 && ms.AspectList == null)
                                    {
                                        ms.AspectList = new List<ComAspect>();
                                    }
                                    foreach (ComAspect a in l)
                                    {
                                        ms.AspectList.Add(a);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.MiscStatus.AspectList ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.MiscStatus Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Returned with Default and AspectList as far as they were read.
            return (ms);
        }

        /// <summary>
        /// Reads a StdFileEditingProtocol into the Server text and a list of verbs. With the
        /// sample, server holds the "EXCEL.EXE /EMBEDDING" text and verblist holds two verbs, with
        /// indexes 0 and -1.
        /// </summary>
        private ComStdFileEditingProtocol ParseComStdFileEditingProtocol(XmlReader xC)
        {
            ComStdFileEditingProtocol s = new ComStdFileEditingProtocol();

            // <StdFileEditingProtocol>
            //     <Server>EXCEL.EXE /EMBEDDING</Server>
            //     <Verbs>
            //         <Verb>
            //             <Index>0</Index>
            //             <Value>Edit</Value>
            //         </Verb>
            //             <Verb>
            //             <Index>-1</Index>
            //             <Value>&amp;Open</Value>
            //         </Verb>
            //     </Verbs>
            // </StdFileEditingProtocol>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The wrapper is the first node of the subtree and is skipped so that
                            // its children are read.
                            case "STDFILEEDITINGPROTOCOL":
                            case "APPV:STDFILEEDITINGPROTOCOL":
                                break;

                            case "SERVER":
                            case "APPV:SERVER":
                                try
                                {
                                    s.server = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.StdFileEditingProtocol.Server ERR=" + e.Message);
                                }
                                break;

                            case "VERBS":
                            case "APPV:VERBS":
                                try
                                {
                                    // Verbs is parsed through its own subtree, so each Verb's
                                    // Index and Value never reach this switch.
                                    List<ComVerb> cvl = ParseComVerbs(xC.ReadSubtree());
                                    // Unlike the other list fields in this file, the parsed list
                                    // itself becomes verblist when verblist is still null and the
                                    // result is non-empty. Every other case takes the else branch.
                                    // An empty result with verblist still null enters the loop but
                                    // has nothing to add, so verblist is never touched. A second
                                    // Verbs element appends to the first.
                                    if (cvl.Count > 0 && s.verblist == null)
                                    {
                                        s.verblist = cvl;
                                    }
                                    else
                                    {
                                        foreach (ComVerb cv in cvl)
                                        {
                                            s.verblist.Add(cv);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.ProgId.StdFileEditingProtocol.Verbs ERR=" + e.Message);
                                }
                                break;

                            // Unrecognised children are logged at level 11 and descended into, so
                            // a Server inside one would still overwrite server.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.ProgId.StdFileEditingProtocol Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Returned with server and verblist as far as they were read.
            return (s);
        }

        /// <summary>
        /// Returns one ComVerb per Verb child of Verbs, in document order, each read by
        /// ParseAComVerb from its own subtree. Verb indexes are not checked. The list is new, empty
        /// when no Verb elements are present, and never null, which the Count test in
        /// ParseComStdFileEditingProtocol relies on.
        /// </summary>
        private List<ComVerb> ParseComVerbs(XmlReader xC)
        {
            List<ComVerb> cvl = new List<ComVerb>();

            // <Verbs>
            //     <Verb>
            //         <Index>0</Index>
            //         <Value>Edit</Value>
            //     </Verb>
            //     <Verb>
            //         <Index>-1</Index>
            //         <Value>&Open</Value>
            //     </Verb>
            // </Verbs>

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // Verbs is the subtree's first node and is skipped so that its Verb
                            // children are read.
                            case "VERBS":
                            case "APPV:VERBS":
                                break;
                            case "VERB":
                            case "APPV:VERB":
                                try
                                {
                                    ComVerb cv = ParseAComVerb(xC.ReadSubtree());
                                    // ParseAComVerb always returns an object, which is added as
                                    // is, with no null check.
                                    cvl.Add(cv);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.Verbs.Verb ERR=" + e.Message);
                                }
                                break;

                            // Any other child of Verbs is logged and then descended into, so a
                            // Verb nested inside it is still parsed.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.Verbs Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.SignificantWhitespace:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;

                }
            }

            // Holds one entry per Verb that did not throw; a failing Verb is logged and left out.
            return (cvl);
        }
    }
}
