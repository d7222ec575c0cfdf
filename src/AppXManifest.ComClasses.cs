/*
 * Parses the COM part of a package manifest into AppVManifest objects by walking an XmlReader
 * forward, with one method per level of nesting. ParseAComX86 and ParseAComX64 fill the
 * per-architecture holder on a shared ComObject. Each passes its Class and Interfaces children,
 * through ReadSubtree, to ParseAComXClass and ParseAComXInterfaces. Those methods in turn hand
 * nested blocks such as InprocServer, LocalServer, Conversion and Interface to parsers of their
 * own. Element names are matched in upper case, either bare or with an "appv:" prefix. Every child
 * is read inside its own try block, so one malformed element is logged and skipped while its
 * siblings are still parsed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using LookAtAppVFile;

namespace LookAtAppVFile
{
    public partial class AppXManifest
    {
        /// <summary>
        /// Fills com.typex86 from a reader that starts at an X86 element. The first Read lands on
        /// the X86 start tag, which creates the holder, and later Class and Interfaces children are
        /// appended to its lists. The loop stops only when Read returns false, so every node the
        /// reader yields until then is treated as part of this X86 block.
        /// </summary>
        private void ParseAComX86(XmlReader xC, AppVManifest.ComObject com)
        {
            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    // Only element starts carry data here; each child's text or nested content is
                    // consumed by the helper or sub-parser that handles it.
                    case XmlNodeType.Element:

                        // Names are compared after ToUpper, so "Class", "class" and "CLASS" all
                        // take the same branch. The prefix must be "appv:" in any letter case:
                        // "APPV:Class" matches, but "m:Class" becomes "M:CLASS" and falls to the
                        // default branch.
                        switch (xC.Name.ToUpper())
                        {
                            case "X86":
                            case "APPV:X86":
                                // A repeated X86 element keeps the existing holder instead of
                                // replacing it, so classes and interfaces from both occurrences
                                // end up in the same lists.
                                if (com.typex86 == null)
                                {
                                    com.typex86 = new AppVManifest.Comx86();

                                }
                                break;

                            case "CLASS":
                            case "APPV:CLASS":
                                try
                                {
                                    // ReadSubtree gives ParseAComXClass a reader limited to this
                                    // Class element. Reading through it moves this reader along
                                    // too, so this loop never sees the class's ClassId, Name or
                                    // other children as its own.
                                    AppVManifest.ComClass newComClass = ParseAComXClass(xC.ReadSubtree());
                                    if (newComClass != null)
                                    {
                                        // This relies on com.typex86 already existing, which holds
                                        // when the X86 start tag came earlier in this reader.
                                        // Otherwise the access throws, and the catch below drops
                                        // the class.
                                        if (com.typex86.comclasslist == null)
                                        {
                                            com.typex86.comclasslist = new List<AppVManifest.ComClass>();
                                        }
                                        com.typex86.comclasslist.Add(newComClass);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any exception that escapes the class parse lands here. Only
                                    // that class is lost, and the loop goes on with the next
                                    // sibling. Caught errors pass 10 to ManifestDebugToLog, while
                                    // the unknown-element branch passes 11.
                                    ManifestDebugToLog(10, "AppXManifest:COM.X86.Class ERR=" + e.Message);
                                }
                                break;

                            case "INTERFACES":
                            case "APPV:INTERFACES":
                                try
                                {
                                    // ParseAComXInterfaces returns a list, never null, so Count
                                    // can be read directly. An Interfaces element with no
                                    // Interface children gives an empty list.
                                    List<AppVManifest.ComInterface> newInterfaces = ParseAComXInterfaces(xC.ReadSubtree());
                                    // The list is created only when there is something to add.
                                    // With zero interfaces and no list yet, the condition is false
                                    // and the foreach runs zero times, so cominterfacelist stays
                                    // null rather than becoming an empty list. Two Interfaces
                                    // elements with 2 and 3 entries give one list of 5.
                                    if ((newInterfaces.Count > 0) && (com.typex86.cominterfacelist == null))
                                    {
                                        com.typex86.cominterfacelist = new List<AppVManifest.ComInterface>();
                                    }
                                    foreach (AppVManifest.ComInterface i in newInterfaces)
                                    {
                                        com.typex86.cominterfacelist.Add(i);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X86.Interfaces ERR=" + e.Message);
                                }
                                break;

                            // Any other name, for example a misspelled "Clas", is passed to
                            // Unknown4Debug and logged. Its children are then read by this same
                            // loop, so a Class nested inside an unknown wrapper is still picked up
                            // here.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.x86 Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    // End tags carry no data. Nesting is handled by the subtree readers, so no
                    // depth has to be counted.
                    case XmlNodeType.EndElement:
                        break;

                    // Remaining node kinds, such as Text, Comment or CDATA, are reported by their
                    // type name. Text inside an unknown element arrives here as "Text", because
                    // the default branch above does not consume it.
                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;
                }
            }
            return;
        }

        /// <summary>
        /// Mirrors ParseAComX86 for the 64-bit block: same element cases, same list handling and
        /// same error paths, but writing into com.typex64 of type Comx64. The two methods share no
        /// code, so a change to the element handling in one is not seen by the other.
        /// </summary>
        private void ParseAComX64(XmlReader xC, AppVManifest.ComObject com)
        {
            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            case "X64":
                            case "APPV:X64":
                                if (com.typex64 == null)
                                {
                                    // Created only once per ComObject, so x86 and x64 data of the
                                    // same object sit side by side, and a second X64 element adds
                                    // to the first.
                                    com.typex64 = new AppVManifest.Comx64();

                                }
                                break;

                            case "CLASS":
                            case "APPV:CLASS":
                                try
                                {
                                    // The subtree reader keeps the class's own children out of
                                    // this loop, exactly as on the x86 path.
                                    AppVManifest.ComClass newComClass = ParseAComXClass(xC.ReadSubtree());
                                    if (newComClass != null)
                                    {
                                        // Depends on the X64 start tag having created com.typex64
                                        // earlier in this reader. A class read before it throws
                                        // here and is logged.
                                        if (com.typex64.comclasslist == null)
                                        {
                                            com.typex64.comclasslist = new List<AppVManifest.ComClass>();
                                        }
                                        com.typex64.comclasslist.Add(newComClass);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X64.Class ERR=" + e.Message);
                                }
                                break;

                            case "INTERFACES":
                            case "APPV:INTERFACES":
                                try
                                {
                                    List<AppVManifest.ComInterface> newInterfaces = ParseAComXInterfaces(xC.ReadSubtree());
                                    // Same lazy creation as on the x86 path: when no interfaces
                                    // come back, cominterfacelist stays null.
                                    if ((newInterfaces.Count > 0) && (com.typex64.cominterfacelist == null))
                                    {
                                        com.typex64.cominterfacelist = new List<AppVManifest.ComInterface>();
                                    }
                                    foreach (AppVManifest.ComInterface i in newInterfaces)
                                    {
                                        com.typex64.cominterfacelist.Add(i);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X64.Interfaces ERR=" + e.Message);
                                }
                                break;

                            // The COM.x64 prefix in the message tells which of the two mirrored
                            // methods met the unknown name.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.x64 Unknown element=" + xC.Name);
                                break;

                        }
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
            return;
        }

        /// <summary>
        /// Builds one ComClass from a reader scoped to a single Class element. Simple children are
        /// read as text into string fields. InprocServer, LocalServer, DataFormat, MiscStatus,
        /// Verbs, Conversion, ImplementedCategories and EnableFullPage go to their own parsers
        /// through ReadSubtree. Whenever it returns, the result is a new object, even if every
        /// child failed, so a caller gets a class with default fields rather than null.
        /// </summary>
        private AppVManifest.ComClass ParseAComXClass(XmlReader xC)
        {
            // Any field whose element is absent or fails to parse keeps the value ComClass gives
            // it on construction.
            AppVManifest.ComClass newComClass = new AppVManifest.ComClass();

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The subtree reader's first node is the Class start tag itself. It
                            // carries no data here, so it is passed over. Both spellings are
                            // listed separately but act the same.
                            case "CLASS":
                                break;

                            case "APPV:CLASS":
                                break;

                            // For plain text fields, a repeated element overwrites the earlier
                            // one: two ClassId elements leave the second value in classid.
                            case "CLASSID":
                            case "APPV:CLASSID":
                                try
                                {
                                    // ReadElementContentToEndTag reads the text of a simple
                                    // element and leaves the reader on its end tag. It throws if
                                    // the element contains child elements, and that exception is
                                    // caught and logged here.
                                    newComClass.classid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.ClassId ERR=" + e.Message);
                                }
                                break;

                            case "NAME":
                            case "APPV:NAME":
                                try
                                {
                                    newComClass.name = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Name ERR=" + e.Message);
                                }
                                break;

                            case "PROGID":
                            case "APPV:PROGID":
                                try
                                {
                                    newComClass.progid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.ProgId ERR=" + e.Message);
                                }
                                break;

                            case "VERSIONINDEPENDENTPROGID":
                            case "APPV:VERSIONINDEPENDENTPROGID":
                                try
                                {
                                    newComClass.versionindependentprogid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.VersionIndependentProgId ERR=" + e.Message);
                                }
                                break;

                            case "TYPELIBRARYID":
                            case "APPV:TYPELIBRARYID":
                                try
                                {
                                    newComClass.typelibraryid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.TypeLibraryId ERR=" + e.Message);
                                }
                                break;

                            // InprocServer has child elements of its own, so it is parsed as a
                            // structure. Reading it through the text helper would throw, because
                            // that helper rejects elements with children.
                            case "INPROCSERVER":
                            case "APPV:INPROCSERVER":
                                try
                                {
                                    newComClass.inprocserver = ParseAComXInprocServer(xC.ReadSubtree());
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.InprocServer ERR=" + e.Message);
                                }
                                break;

                            // Unlike InprocServer, InprocHandler is read as a single text value.
                            // An InprocHandler with child elements would throw and leave
                            // inprochandler unset.
                            case "INPROCHANDLER":
                            case "APPV:INPROCHANDLER":
                                try
                                {
                                    newComClass.inprochandler = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.InprocHandler ERR=" + e.Message);
                                }
                                break;

                            // LocalServer goes to ParseAComXLocalServer, which fills CommandLine
                            // and ServerExecutable. A second LocalServer element replaces the
                            // first object whole.
                            case "LOCALSERVER":
                            case "APPV:LOCALSERVER":
                                try
                                {
                                    newComClass.localserver = ParseAComXLocalServer(xC.ReadSubtree());
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.LocalServer ERR=" + e.Message);
                                }
                                break;

                            case "SHORTDISPLAYNAME":
                            case "APPV:SHORTDISPLAYNAME":
                                try
                                {
                                    newComClass.shortdisplayname = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.ShortDisplayName ERR=" + e.Message);
                                }
                                break;

                            case "APPLICATIONNAME":
                            case "APPV:APPLICATIONNAME":
                                try
                                {
                                    newComClass.applicationname = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.ApplicationName ERR=" + e.Message);
                                }
                                break;



                            // DataFormat goes to ParseCommDataFormat, and its result replaces the
                            // field. If the parser throws, the assignment never happens, so
                            // DataFormat keeps its previous value.
                            case "DATAFORMAT":
                            case "APPV:DATAFORMAT":
                                try
                                {
                                    newComClass.DataFormat = ParseCommDataFormat(xC.ReadSubtree());
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.DataFormat ERR=" + e.Message);
                                }
                                break;

                            case "DEFAULTICON":
                            case "APPV:DEFAULTICON":
                                try
                                {
                                    newComClass.defaulticon = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.DefaultIcon ERR=" + e.Message);
                                }
                                break;

                            case "INSERTABLEOBJECT":
                            case "APPV:INSERTABLEOBJECT":
                                try
                                {
                                    newComClass.insertableobject = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.InsertableObject ERR=" + e.Message);
                                }
                                break;

                            // MiscStatus works the same way through ParseComMiscStatus: replaced
                            // on success, left as it was on an exception.
                            case "MISCSTATUS":
                            case "APPV:MISCSTATUS":
                                try
                                {
                                    newComClass.MiscStatus = ParseComMiscStatus(xC.ReadSubtree());
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.MiscStatus ERR=" + e.Message);
                                }
                                break;

                            // Verbs are appended, not replaced: two Verbs elements with 1 and 2
                            // verbs give a VerbList of 3. The list is created only when at least
                            // one verb comes back.
                            case "VERBS":
                            case "APPV:VERBS":
                                try
                                {
                                    List<AppVManifest.ComVerb> newComVerbs = ParseComVerbs(xC.ReadSubtree());
                                    if ((newComVerbs.Count > 0) && (newComClass.VerbList == null))
                                    {
                                        newComClass.VerbList = new List<AppVManifest.ComVerb>();
                                    }
                                    foreach (AppVManifest.ComVerb v in newComVerbs)
                                    {
                                        newComClass.VerbList.Add(v);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Verbs ERR=" + e.Message);
                                }
                                break;

                            case "DEFAULTEXTENSION":
                            case "APPV:DEFAULTEXTENSION":
                                try
                                {
                                    newComClass.defaultextension = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.DefaultExtension ERR=" + e.Message);
                                }
                                break;

                            case "ACTIVEXCONTROL":
                            case "APPV:ACTIVEXCONTROL":
                                try
                                {
                                    newComClass.activexcontrol = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.ActiveXControl ERR=" + e.Message);
                                }
                                break;

                            case "APPID":
                            case "APPV:APPID":
                                try
                                {
                                    newComClass.appid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.AppId ERR=" + e.Message);
                                }
                                break;

                            case "TOOLBOXBITMAP32":
                            case "APPV:TOOLBOXBITMAP32":
                                try
                                {
                                    newComClass.toolboxbitmap32 = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.ToolboxBitmap32 ERR=" + e.Message);
                                }
                                break;

                            // Version is kept as raw text, with no conversion into a numeric form
                            // here.
                            case "VERSION":
                            case "APPV:VERSION":
                                try
                                {
                                    newComClass.version = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Version ERR=" + e.Message);
                                }
                                break;

                            case "DISPLAYNAME":
                            case "APPV:DISPLAYNAME":
                                try
                                {
                                    newComClass.displayname = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.DisplayName ERR=" + e.Message);
                                }
                                break;

                            case "DISABLELOWILPROCESSISOLATION":
                            case "APPV:DISABLELOWILPROCESSISOLATION":
                                try
                                {
                                    newComClass.disablelowilprocessisolation = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.DisableLowIlProcessIsolation ERR=" + e.Message);
                                }
                                break;

                            case "AUTOTREATAS":
                            case "APPV:AUTOTREATAS":
                                try
                                {
                                    newComClass.autotreatas = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.AutoTreatAs ERR=" + e.Message);
                                }
                                break;

                            case "TREATAS":
                            case "APPV:TREATAS":
                                try
                                {
                                    newComClass.treatas = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.TreatAs ERR=" + e.Message);
                                }
                                break;

                            case "AUTOCONVERTTO":
                            case "APPV:AUTOCONVERTTO":
                                try
                                {
                                    newComClass.autoconvertto = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.AutoConvertTo ERR=" + e.Message);
                                }
                                break;

                            // Conversion has Readable and ReadWritable children, so it gets its
                            // own parser. A repeated Conversion replaces the earlier object.
                            case "CONVERSION":
                            case "APPV:CONVERSION":
                                try
                                {
                                    newComClass.conversion = ParseAComXConversion(xC.ReadSubtree());
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Conversion ERR=" + e.Message);
                                }
                                break;

                            // Each ImplementedCategories element replaces implementedcategies,
                            // unlike Verbs and EnableFullPage, which accumulate.
                            case "IMPLEMENTEDCATEGORIES":
                            case "APPV:IMPLEMENTEDCATEGORIES":
                                try
                                {
                                    newComClass.implementedcategies = ParseComXImplementedCategories(xC.ReadSubtree());
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.ImplementedCategories ERR=" + e.Message);
                                }
                                break;

                            // Each EnableFullPage element adds one entry. Unlike VerbList,
                            // enablefullpages is not created here, so this path needs ComClass to
                            // supply the list.
                            case "ENABLEFULLPAGE":
                            case "APPV:ENABLEFULLPAGE":
                                try
                                {
                                    AppVManifest.ComEnableFullPage newComEnableFullPage = ParseComXEnableFullPage(xC.ReadSubtree());
                                    if (newComEnableFullPage != null)
                                    {
                                        newComClass.enablefullpages.Add(newComEnableFullPage);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppxManifest:COM.X.Class.EnableFullPage ERR=" + e.Message);
                                }
                                break;

                            // An unrecognised child is logged by name, and its own children then
                            // reach this switch. Names such as Name or Version nested inside it
                            // are read into the class as if they were direct children.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.Class Unknown element=" + xC.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.Attribute:

                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    // Text nodes reach this branch only when an element's content was not
                    // consumed, such as the text of an unknown element.
                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;
                }
            }
            return newComClass;
        }

        /// <summary>
        /// Reads one InprocServer element into a ComInprocServer. All five recognised children are
        /// single text values, each in its own try block, so a bad ThreadingModel still leaves
        /// Library and the others filled. When called with a subtree reader, reading stops at the
        /// InprocServer end tag.
        /// </summary>
        public AppVManifest.ComInprocServer ParseAComXInprocServer(XmlReader xI)
        {
            AppVManifest.ComInprocServer newComInprocServer = new AppVManifest.ComInprocServer();

            while (xI.Read())
            {
                switch (xI.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xI.Name.ToUpper())
                        {
                            // This is the subtree's own start tag; it holds no value and is
                            // skipped.
                            case "INPROCSERVER":
                                break;

                            case "APPV:INPROCSERVER":
                                break;

                            case "LIBRARY":
                            case "APPV:LIBRARY":
                                try
                                {
                                    newComInprocServer.library = ReadElementContentToEndTag(xI);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.InprocServer.Library ERR=" + e.Message);
                                }
                                break;

                            case "THREADINGMODEL":
                            case "APPV:THREADINGMODEL":
                                try
                                {
                                    newComInprocServer.threadingmodel = ReadElementContentToEndTag(xI);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.InprocServer.ThreadingModel ERR=" + e.Message);
                                }
                                break;

                            // Inside InprocServer, a Class element is plain text stored in
                            // class_string, not a nested ComClass. A full class definition is read
                            // only at the level handled by ParseAComX86 and ParseAComX64.
                            case "CLASS":
                            case "APPV:CLASS":
                                try
                                {
                                    newComInprocServer.class_string = ReadElementContentToEndTag(xI);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.InprocServer.Class ERR=" + e.Message);
                                }
                                break;

                            case "ASSEMBLY":
                            case "APPV:ASSEMBLY":
                                try
                                {
                                    newComInprocServer.assembly = ReadElementContentToEndTag(xI);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.InprocServer.Assembly ERR=" + e.Message);
                                }
                                break;

                            // Assembly and RuntimeVersion are stored as strings, without any check
                            // of their format.
                            case "RUNTIMEVERSION":
                            case "APPV:RUNTIMEVERSION":
                                try
                                {
                                    newComInprocServer.runtimeversion = ReadElementContentToEndTag(xI);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.InprocServer.RuntimeVersion ERR=" + e.Message);
                                }
                                break;

                            // An unknown child is logged with the InprocServer prefix, and its
                            // content then passes through this loop's node-type switch.
                            default:
                                Unknown4Debug(xI.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.InprocServer Unknown element=" + xI.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xI.NodeType.ToString());
                        break;

                }
            }
            return newComInprocServer;
        }

        /// <summary>
        /// Reads one LocalServer element into a ComLocalServer. Its two recognised children are
        /// text values. The start tag opens the subtree, and the loop ends with that subtree.
        /// </summary>
        public AppVManifest.ComLocalServer ParseAComXLocalServer(XmlReader xI)
        {
            AppVManifest.ComLocalServer newComLocalServer = new AppVManifest.ComLocalServer();

            while (xI.Read())
            {
                switch (xI.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xI.Name.ToUpper())
                        {
                            case "LOCALSERVER":
                                break;

                            case "APPV:LOCALSERVER":
                                break;

                            // CommandLine and ServerExecutable are independent. Either may be
                            // missing and then keeps its default, and a repeated one overwrites
                            // the earlier value.
                            case "COMMANDLINE":
                            case "APPV:COMMANDLINE":
                                try
                                {
                                    newComLocalServer.commandline = ReadElementContentToEndTag(xI);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Local.CommandLine ERR=" + e.Message);
                                }
                                break;

                            case "SERVEREXECUTABLE":
                            case "APPV:SERVEREXECUTABLE":
                                try
                                {
                                    newComLocalServer.serverexecutable = ReadElementContentToEndTag(xI);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Local.ServerExecutable ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xI.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.LocalServer Unknown element=" + xI.Name);
                                break;

                        }
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;

                    default:
                        Unknown4DebugType(xI.NodeType.ToString());
                        break;

                }
            }
            return newComLocalServer;
        }

        /// <summary>
        /// Reads one Conversion element into a ComConversion, holding its Readable and ReadWritable
        /// text. Like the other leaf parsers, it returns the object even when no child was
        /// recognised.
        /// </summary>
        public AppVManifest.ComConversion ParseAComXConversion(XmlReader xC)
        {
            AppVManifest.ComConversion newComConversion = new AppVManifest.ComConversion();

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            case "CONVERSION":
                                break;

                            case "APPV:CONVERSION":
                                break;

                            // Readable and ReadWritable are stored exactly as read, with no
                            // splitting of whatever they contain.
                            case "READABLE":
                            case "APPV:READABLE":
                                try
                                {
                                    newComConversion.Readable = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Conversion.Readable ERR=" + e.Message);
                                }
                                break;

                            case "READWRITABLE":
                            case "APPV:READWRITABLE":
                                try
                                {
                                    newComConversion.ReadWritable = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Conversion.ReadWritable ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.Conversion Unknown element=" + xC.Name);
                                break;

                        }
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
            return newComConversion;
        }

        /// <summary>
        /// Collects the Interface children of an Interfaces element into a fresh list. Each
        /// Interface is parsed on its own subtree reader by ParseAComXInterface, so one failing
        /// entry does not stop the rest.
        /// </summary>
        private List<AppVManifest.ComInterface> ParseAComXInterfaces(XmlReader xC)
        {
            List<AppVManifest.ComInterface> NewInterfaces = new List<AppVManifest.ComInterface>();

            while (xC.Read())
            {
                AppVManifest.ComInterface NewInterface;
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The Interfaces start tag opens the subtree and is skipped. Here both
                            // spellings share one branch, while some other parsers in this class
                            // list them separately.
                            case "INTERFACES":
                            case "APPV:INTERFACES":
                                break;

                            case "INTERFACE":
                            case "APPV:INTERFACE":
                                try
                                {
                                    NewInterface = new AppVManifest.ComInterface();
                                    // The subtree reader keeps InterfaceId and the other children
                                    // inside ParseAComXInterface, so they are not matched by this
                                    // switch. An exception that escapes it is logged, and only
                                    // that interface is left out; the ones before and after stay
                                    // in the list.
                                    NewInterface = ParseAComXInterface(xC.ReadSubtree());
                                    if (NewInterface != null)
                                    {
                                        NewInterfaces.Add(NewInterface);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Interface ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.Class.Interfaces Unknown element=" + xC.Name);
                                break;

                        }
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
            // Never null: it is empty when the block held no Interface elements or every one of
            // them failed.
            return NewInterfaces;
        }

        /// <summary>
        /// Builds one ComInterface from a reader scoped to a single Interface element. Text
        /// children fill string fields, NumMethods is converted to an int, and TypeLibrary children
        /// are gathered into TypeLibraryList through ParseATypeLibraries.
        /// </summary>
        private AppVManifest.ComInterface ParseAComXInterface(XmlReader xC)
        {
            AppVManifest.ComInterface newComInterface = new AppVManifest.ComInterface();

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            case "INTERFACE":
                            case "APPV:INTERFACE":
                                break;

                            // A repeated InterfaceId overwrites the earlier one, so the last value
                            // wins.
                            case "INTERFACEID":
                            case "APPV:INTERFACEID":
                                try
                                {
                                    newComInterface.interfaceid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Interface.InterfaceId ERR=" + e.Message);
                                }
                                break;

                            case "DESCRIPTION":
                            case "APPV:DESCRIPTION":
                                try
                                {
                                    newComInterface.description = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Interface.Description ERR=" + e.Message);
                                }
                                break;

                            case "NUMMETHODS":
                            case "APPV:NUMMETHODS":
                                try
                                {
                                    // XmlConvert.ToInt32 throws for text that is not an
                                    // integer, for example "12a" or an empty element. The
                                    // exception is logged and nummethods keeps its default.
                                    newComInterface.nummethods = XmlConvert.ToInt32(ReadElementContentToEndTag(xC));
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Interface.NumMethods ERR=" + e.Message);
                                }
                                break;

                            case "PROXYSTUBCLASSID":
                            case "APPV:PROXYSTUBCLASSID":
                                try
                                {
                                    newComInterface.proxystubclassid = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Interface.ProxyStubClassId ERR=" + e.Message);
                                }
                                break;

                            // ParseATypeLibraries returns a list whose entries are appended to
                            // TypeLibraryList, so several TypeLibrary elements under one interface
                            // accumulate. The list stays null when none of them yields an entry.
                            case "TYPELIBRARY":
                            case "APPV:TYPELIBRARY":
                                try
                                {
                                    List<AppVManifest.ComTypeLibrary> newComTypeLibraries = ParseATypeLibraries(xC.ReadSubtree());
                                    if (newComTypeLibraries.Count > 0 && newComInterface.TypeLibraryList == null)
                                    {
                                        newComInterface.TypeLibraryList = new List<AppVManifest.ComTypeLibrary>();
                                    }
                                    foreach (AppVManifest.ComTypeLibrary typelibrary in newComTypeLibraries)
                                    {
                                        newComInterface.TypeLibraryList.Add(typelibrary);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.TypeLibraries.TypeLibrary ERR=" + e.Message);
                                }

                                break;

                            // BaseInterface is kept as text; it is not matched against the other
                            // interfaces parsed here.
                            case "BASEINTERFACE":
                            case "APPV:BASEINTERFACE":
                                try
                                {
                                    newComInterface.baseinterface = ReadElementContentToEndTag(xC);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.Class.Interface.BaseInterface ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.Class.Interface Unknown element=" + xC.Name);
                                break;

                        }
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
            return newComInterface;
        }

        /// <summary>
        /// Collects the ProgId children of a ProgIds element into a new list, with each entry
        /// parsed by ParseAComProgId on its own subtree reader. Its structure matches
        /// ParseAComXInterfaces: the container tag is skipped and failures are logged per entry.
        /// </summary>
        private List<AppVManifest.ComProgId> ParseComProgIds(XmlReader xC)
        {
            List<AppVManifest.ComProgId> NewProgIds = new List<AppVManifest.ComProgId>();

            while (xC.Read())
            {
                AppVManifest.ComProgId NewProgId;
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xC.Name.ToUpper())
                        {
                            // The ProgIds start tag is the first node of the subtree and carries
                            // no data itself.
                            case "PROGIDS":
                            case "APPV:PROGIDS":
                                break;

                            case "PROGID":
                            case "APPV:PROGID":
                                try
                                {
                                    NewProgId = new AppVManifest.ComProgId();
                                    // Because each ProgId gets its own subtree reader, its nested
                                    // children are consumed by ParseAComProgId. An exception that
                                    // escapes that call drops only this entry.
                                    NewProgId = ParseAComProgId(xC.ReadSubtree());
                                    if (NewProgId != null)
                                    {
                                        NewProgIds.Add(NewProgId);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:COM.X.ProgId ERR=" + e.Message);
                                }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.ProgIds Unknown element=" + xC.Name);
                                break;
                        }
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
            // Never null: it is empty when no ProgId element was present or all of them failed.
            return NewProgIds;
        }
    }
}
