/*
 * Parses sections of an App-V manifest from forward-only XmlReader streams into AppVManifest
 * objects: applications, fonts, services, objects, and shell extensions with their handler,
 * registration and COM subtrees. Each method loops on Read until its reader runs out and matches
 * element names case-insensitively by upper-casing them. Nested elements go to deeper methods
 * through ReadSubtree, so each child method sees only its own element. The application and handler
 * parsers return new objects, while the font, service, object and shell extension parsers append
 * to the shared manifest.extensions lists. Dependent services attach to the last service already
 * in ServiceList, so document order matters, and most failures are caught and either logged or
 * dropped.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using LookAtAppVFile;

namespace LookAtAppVFile
{
    public partial class AppXManifest
    {
//======================================================
        private AppVManifest.Application ParseAnApplication(XmlReader xA)
        {
            // Builds one Application from every node the reader yields. The loop runs until Read
            // returns false, so the caller sets the scope through the reader it passes in. Fields
            // whose elements or attributes are missing stay as the Application constructor left
            // them, and the object is returned even when every step failed.
            AppVManifest.Application a = new AppVManifest.Application();
            
            while (xA.Read())
            {
	            switch (xA.NodeType)
	            {
	                case XmlNodeType.Element:
	                    // Upper-casing makes the match case-insensitive, but a namespace prefix
	                    // stays part of Name. Only unprefixed Application, Target and
	                    // VisualElements reach their cases here; for example appv:Target becomes
	                    // APPV:TARGET and falls to the default branch.
	                    switch (xA.Name.ToUpper())
		                {
		                    case "APPLICATION":
                                // Inside the switch, continue applies to the while loop, so an
                                // Application tag with no attributes is passed over and reading
                                // moves straight on to its next node.
                                if (!xA.HasAttributes) continue;

		                        // Each attribute read has its own try, so a failure on one does
		                        // not stop the others from being stored. GetAttribute returns null
		                        // for an absent attribute, and that null is stored as is for Id
		                        // and Origin.
		                        try
                                {
                                    a.id = xA.GetAttribute("Id");
                                }
                                catch { };
                                try
                                {
                                    a.origin = xA.GetAttribute("Origin");
                                }
                                catch { };
                                try
                                {
                                    // An absent TargetInPackage makes tip null, so ToUpper throws
                                    // and the empty catch leaves targetinpackage unchanged. Any
                                    // value other than true or false in some casing, such as
                                    // "yes", also leaves it unchanged, while "True" becomes TRUE
                                    // and sets it to true.
                                    string tip = xA.GetAttribute("TargetInPackage");
                                    switch (tip.ToUpper())
                                    {
                                        case "TRUE":
                                            a.targetinpackage = true;
                                            break;
                                        case "FALSE":
                                            a.targetinpackage = false;
                                            break;
                                    }
                                }
                                catch { };
                                break;

		                    case "TARGET":
                                try
                                {
                                    // This reads the text content and leaves the reader on the
                                    // Target end tag. A failure is logged and the target stays
                                    // unset.
                                    a.target = ReadElementContentToEndTag(xA);
                                }
                                catch (Exception e)
                                {
                                    ManifestDebugToLog(10, "AppXManifest:Application.target ERR=" + e.Message);
                                };
                                break;

                            case "VISUALELEMENTS":
                                // An exception anywhere in the VisualElements subtree that the
                                // Name or Version handlers do not catch ends that subtree's
                                // parsing silently, keeping whatever was already stored.
                                try
                                {
                                    // ReadSubtree returns a reader limited to this VisualElements
                                    // element and its descendants, and its first Read lands on
                                    // VisualElements itself, which the inner case skips. Reading
                                    // through it advances xA as well, so the outer loop resumes
                                    // after the subtree.
                                    XmlReader xV = xA.ReadSubtree();
                                    while (xV.Read())
		                            {
                                        switch (xV.NodeType)
		                                {
		                                    case XmlNodeType.Element:
		                                        // Only unprefixed Name and Version children are
		                                        // recognized, matched case-insensitively. Each is
		                                        // read as text into a.visualelements, and an error
		                                        // on one is logged without losing the other.
		                                        switch (xV.Name.ToUpper())
		                                        {
												    case "VISUALELEMENTS":
				                                        break;

                                                    case "NAME":
                                                        try
                                                        {
                                                            a.visualelements.name = ReadElementContentToEndTag(xV);
                                                        }
				                                        catch (Exception e)
                                                        {
                                                            ManifestDebugToLog(10, "AppXManifest:Application.visualelements.name ERR=" + e.Message);
                                                        };
                                                        break;
                                                    case "VERSION":
                                                        try
                                                        {
                                                            a.visualelements.version = ReadElementContentToEndTag(xV);
                                                        }
				                                        catch (Exception e)
                                                        {
                                                            ManifestDebugToLog(10, "AppXManifest:Application.visualelements.version ERR=" + e.Message);
                                                        };
                                                        break;
		                                            
                                                    default:
		                                                // Any other child element is only reported to
		                                                // Unknown4Debug and is not stored.
		                                                Unknown4Debug(xV.Name);
		                                                break;
		                                        }
				                                break;

                                            // Node kinds are filtered as in the outer loop:
                                            // significant whitespace and unexpected kinds such as
                                            // text or comments are reported, while plain
                                            // whitespace and end tags are ignored.
                                            case System.Xml.XmlNodeType.SignificantWhitespace:
                                                Unknown4DebugType(xV.NodeType.ToString());
                                                break;
                                            case System.Xml.XmlNodeType.Whitespace:
                                                break;
                                            case System.Xml.XmlNodeType.EndElement:
                                                break;
                                            default:
		                                        Unknown4DebugType(xV.NodeType.ToString());
		                                        break;
		                                }
		                            }
                                }
                                catch { };
                                break;


		                    default:
		                        // Unrecognized elements are not skipped, so their children are
		                        // still visited by this loop and may match a known case; for
		                        // example, a Target nested inside an unknown wrapper is still
		                        // read.
		                        Unknown4Debug(xA.Name);
                                ManifestDebugToLog(11, "AppXManifest:Application Unknown element=" + xA.Name);
		                        break;
		                }
		                break;

		            case System.Xml.XmlNodeType.Attribute:
		                break;
	                // Significant whitespace is reported for debugging, plain whitespace and end
	                // tags are ignored, and every other node type, such as text, comments or
	                // CDATA, goes to Unknown4DebugType.
	                case System.Xml.XmlNodeType.SignificantWhitespace:
		                Unknown4DebugType(xA.NodeType.ToString());
		                break;
	                case System.Xml.XmlNodeType.Whitespace:
		                break;
	                case System.Xml.XmlNodeType.EndElement:
		                break;
	                default:
		                Unknown4DebugType(xA.NodeType.ToString());
		                break;
	            }
	        }

	        // The Application is handed back for the caller to store; this method does not add it
	        // to manifest.
	        return a;
        }

//======================================================
        private void ParseFonts(XmlReader xF)
        {
            
            // Appends one Font to manifest.extensions.FontList for each Font element the reader
            // yields and returns nothing, so repeated calls accumulate in the same list.
            while (xF.Read())
            {
	            switch (xF.NodeType)
	            {
	                case XmlNodeType.Element:
	                    // Extension and Fonts wrappers, with or without the appv prefix, are
	                    // passed over so the loop reaches their Font children. Matching
	                    // upper-cases the whole qualified name, so appv:Font becomes APPV:FONT,
	                    // while a different prefix such as x:Font falls to the default branch and
	                    // is only logged.
	                    switch (xF.Name.ToUpper())
		                {
		                    case "EXTENSION":
		                        break;

                            case "APPV:EXTENSION":
		                        break;

		                    case "FONTS":
		                        break;

                            case "APPV:FONTS":
		                        break;

                            case "FONT":
		                        try
                                {
                                    AppVManifest.Font a = new AppVManifest.Font();
                                    
                                    // GetAttribute returns null when Path is absent, and the Font
                                    // is still added with a null path. The prefixed case below
                                    // does exactly the same.
                                    a.path = xF.GetAttribute("Path");

                                    if (a != null) manifest.extensions.FontList.Add(a);
                                    
                                }
                                catch { };
                                break;

                            case "APPV:FONT":
		                        try
                                {
                                    AppVManifest.Font a = new AppVManifest.Font();
                                    
                                    a.path = xF.GetAttribute("Path");

                                    if (a != null) manifest.extensions.FontList.Add(a);
                                    
                                }
                                catch { };
                                break;

		                    default:
		                        // Unknown elements are logged, but their children are still
		                        // visited because the loop never skips a subtree.
		                        Unknown4Debug(xF.Name);
                                ManifestDebugToLog(11, "AppXManifest:Extensions.Fonts Unknown element=" + xF.Name);
		                        break;
		                }
		                break;

		            case System.Xml.XmlNodeType.Attribute:
		                break;
	                case System.Xml.XmlNodeType.SignificantWhitespace:
		                Unknown4DebugType(xF.NodeType.ToString());
		                break;
	                case System.Xml.XmlNodeType.Whitespace:
		                break;
	                case System.Xml.XmlNodeType.EndElement:
		                break;
	                default:
		                Unknown4DebugType(xF.NodeType.ToString());
		                break;
	            }
	        }

        }
//======================================================
        private void ParseServices(XmlReader xS)
        {
           
            // Adds a Service to manifest.extensions.ServiceList for each Service element and
            // attaches DependentService entries to whichever service was added last, so the result
            // depends on document order.
            while (xS.Read())
            {
	            switch (xS.NodeType)
	            {
	                case XmlNodeType.Element:
	                    // Extension and DependentServices wrappers carry no data here and only let
	                    // the loop go on into their children.
	                    switch (xS.Name.ToUpper())
		                {
		                    case "EXTENSION":
		                        break;

		                    case "APPV:EXTENSION":
		                        break;

		                    case "DEPENDENTSERVICES":
		                        break;

		                    case "APPV:DEPENDENTSERVICES":
		                        break;

		                    // Both spellings share one branch. A Service with no attributes leaves
		                    // service null and nothing is added; otherwise it is added even if
		                    // every attribute is missing, with those fields null.
		                    case "SERVICE":
		                    case "APPV:SERVICE":
                                AppVManifest.Service service=null;
                                
                                try
                                {
                                    if (xS.HasAttributes)
                                    {
                                        service = new AppVManifest.Service();

                                        // Each attribute has its own try, so one failure leaves
                                        // only that field unset. Values are kept as the
                                        // attribute's raw text; StartType, for instance, is stored
                                        // as a string and not converted.
                                        try { service.name = xS.GetAttribute("Name"); } catch { };
                                        try { service.displayname = xS.GetAttribute("DisplayName"); } catch { };
                                        try { service.description = xS.GetAttribute("Description"); } catch { };
                                        try { service.imagepath = xS.GetAttribute("ImagePath"); } catch { };
                                        try { service.starttype = xS.GetAttribute("StartType"); } catch { };
                                        try { service.servicetype = xS.GetAttribute("ServiceType"); } catch { };
                                        try { service.objectname = xS.GetAttribute("ObjectName"); } catch { };


                                    }
                                }
                                catch { };
                                // Adding after the try means a service that has attributes is kept
                                // even if one of its attribute reads failed.
                                if (service != null) manifest.extensions.ServiceList.Add(service);
                                break;

		                    case "DEPENDENTSERVICE":
                                // A variable declared in one case section is in scope for the
                                // whole switch block, which is why the prefixed case below assigns
                                // it without declaring it again.
                                AppVManifest.DependentService dependentService;
                                // continue restarts the while loop, so an attribute-less
                                // DependentService is dropped without being logged.
                                if (!xS.HasAttributes) continue;

                                dependentService = new AppVManifest.DependentService();

                                try
                                {
                                    dependentService.name = xS.GetAttribute("Name");
                                    
                                    // The dependent is attached to the last entry of ServiceList:
                                    // with services A then B already added, a DependentService
                                    // named C goes into B's list. If the list is empty, indexing
                                    // at -1 throws, the catch drops the entry, and nothing is
                                    // logged.
                                    manifest.extensions.ServiceList[manifest.extensions.ServiceList.Count()-1].dependentServiceList.Add(dependentService);
                                    
                                }
                                catch { };
		                        break;

		                    case "APPV:DEPENDENTSERVICE":
		                        if (!xS.HasAttributes) continue;

		                        dependentService = new AppVManifest.DependentService();

		                        try
		                        {
		                            dependentService.name = xS.GetAttribute("Name");
		                            
		                            // Same as the unprefixed case. The entry goes to the most
		                            // recently added service, which may come from an earlier call
		                            // because ServiceList is shared manifest state.
		                            manifest.extensions.ServiceList[manifest.extensions.ServiceList.Count() - 1].dependentServiceList.Add(dependentService);
		                            
                                }
                                catch { };
		                        break;

		                    default:
		                        Unknown4Debug(xS.Name);
                                ManifestDebugToLog(11, "AppXManifest:Extensions.Service Unknown element=" + xS.Name);
		                        break;
		                }
		                break;

		            case System.Xml.XmlNodeType.Attribute:
		                break;
	                case System.Xml.XmlNodeType.SignificantWhitespace:
		                Unknown4DebugType(xS.NodeType.ToString());
		                break;
	                case System.Xml.XmlNodeType.Whitespace:
		                break;
	                case System.Xml.XmlNodeType.EndElement:
		                break;
	                default:
		                Unknown4DebugType(xS.NodeType.ToString());
		                break;
	            }

	        }

        }
//======================================================
        private void ParseObjects(XmlReader xO)
        {
            
            // Adds an Object to manifest.extensions.ObjectList for each NotIsolate element. The
            // Extension, Objects and Object wrappers in either spelling only let the loop continue
            // into their children.
            while (xO.Read())
            {
	            switch (xO.NodeType)
	            {
	                case XmlNodeType.Element:
	                    switch (xO.Name.ToUpper())
		                {
		                    case "EXTENSION":
		                        break;

		                    case "APPV:EXTENSION":
		                        break;

		                    case "OBJECTS":
		                        break;

		                    case "APPV:OBJECTS":
		                        break;

		                    case "OBJECT":
		                        break;

		                    case "APPV:OBJECT":
		                        break;

		                    case "NOTISOLATE":
		                        try
                                {
                                    AppVManifest.Object a = new AppVManifest.Object();

                                    // Only NotIsolate entries are recorded, each with notisolate
                                    // set to true; an element without a Name attribute yields a
                                    // null name and is not added.
                                    a.name = xO.GetAttribute("Name");
                                    a.notisolate = true;

                                    if (a.name != null) manifest.extensions.ObjectList.Add(a);

                                }
                                catch { };
		                        break;

                            case "APPV:NOTISOLATE":
		                        try
                                {
                                    AppVManifest.Object a = new AppVManifest.Object();

                                    a.name = xO.GetAttribute("Name");
                                    a.notisolate = true;

                                    if (a.name != null) manifest.extensions.ObjectList.Add(a);

                                }
                                catch { };
		                        break;

		                    default:
		                        Unknown4Debug(xO.Name);
                                ManifestDebugToLog(11, "AppXManifest:Extensions.Objects Unknown element=" + xO.Name);
		                        break;
		                }
		                break;

		            case System.Xml.XmlNodeType.Attribute:
		                break;
	                case System.Xml.XmlNodeType.SignificantWhitespace:
		                Unknown4DebugType(xO.NodeType.ToString());
		                break;
	                case System.Xml.XmlNodeType.Whitespace:
		                break;
	                case System.Xml.XmlNodeType.EndElement:
		                break;
	                default:
		                Unknown4DebugType(xO.NodeType.ToString());
		                break;
	            }

	        }

        }

//======================================================
        private void ParseAShellExtension(XmlReader xS)
        {
            // Collects everything the reader yields into one ShellExtension, so several
            // ShellExtension elements within the same reader all add handlers to the same object.
            // It is appended to manifest.extensions.ShellExtensions once the reader is exhausted,
            // even when no handler was found.
            AppVManifest.ShellExtension s = new AppVManifest.ShellExtension();
            
            while (xS.Read())
            {

	            switch (xS.NodeType)
	            {
	                case XmlNodeType.Element:
	                    switch (xS.Name.ToUpper())
		                {
		                    case "EXTENSION":
		                        break;

		                    case "APPV:EXTENSION":
		                        break;

		                    case "SHELLEXTENSION":
		                    case "APPV:SHELLEXTENSION":
		                        // A ShellExtension without attributes is passed over. Its children
		                        // then reach this loop directly, where Registration or Com fall to
		                        // the default branch and are only logged.
		                        if (!xS.HasAttributes) continue;


		                        // Subcategory is stored as written and upper-cased only for
		                        // matching. If it is absent, sub is null, the null-conditional
		                        // yields null, and the default branch below takes the element.
		                        string sub = xS.GetAttribute("Subcategory");
		                        s.subcategory = sub;
		                        
                                // Handler names match in two forms, bare and with an APPV. prefix,
                                // for example ColumnHandler or appv.ColumnHandler, and each pair
                                // calls the same parser. Each parser gets a subtree reader
                                // starting at this ShellExtension element, which is why those
                                // parsers skip the ShellExtension name.
                                switch (sub?.ToUpper())
                                {
		                            case "COLUMNHANDLER":
                                        try
                                        {
                                            // The handler parsers catch errors inside their own
                                            // read loops, so what reaches this catch comes from
                                            // outside those loops, such as creating the subtree
                                            // reader or adding to the list. It is logged with its
                                            // message, and the other handler lists are not
                                            // affected.
                                            s.columnhandlers.Add(ParseAColumnHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DragAndDropHandler ERR=" + e.Message);
                                        };
		                        		break;

		                            case "APPV.COLUMNHANDLER":
                                        try
                                        {
                                            s.columnhandlers.Add(ParseAColumnHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DragAndDropHandler ERR=" + e.Message);
                                        };
		                        		break;


		                            case "CONTEXTMENUHANDLER":
                                        try
                                        {
                                            // The parsed subtree covers the whole ShellExtension
                                            // element, so its Registration and Com children are
                                            // consumed here and are not seen again by the outer
                                            // loop.
                                            s.contextmenuhandlers.Add(ParseAContextMenuHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.ContextMenuHandler ERR=" + e.Message);
                                        };
                                        break;

		                            case "APPV.CONTEXTMENUHANDLER":
                                        try
                                        {
                                            s.contextmenuhandlers.Add(ParseAContextMenuHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.ContextMenuHandler ERR=" + e.Message);
                                        };
                                        break;

		                            case "DATAOBJECTHANDLER":
                                        try
                                        {
                                            // Each list gets one entry per matching ShellExtension
                                            // element, even when the subtree held no Registration
                                            // or Com, because the parser returns its object after
                                            // an empty loop.
                                            s.dataobjecthandlers.Add(ParseADataObjectHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DragAndDropHandler ERR=" + e.Message);
                                        };
		                        		break;

		                            case "APPV.DATAOBJECTHANDLER":
                                        try
                                        {
                                            s.dataobjecthandlers.Add(ParseADataObjectHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DragAndDropHandler ERR=" + e.Message);
                                        };
		                        		break;


		                            case "DRAGANDDROPHANDLER":
                                        try
                                        {
                                            s.draganddrophandlers.Add(ParseADragAndDropHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DragAndDropHandler ERR=" + e.Message);
                                        };
		                        		break;

		                            case "APPV.DRAGANDDROPHANDLER":
                                        try
                                        {
                                            s.draganddrophandlers.Add(ParseADragAndDropHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DragAndDropHandler ERR=" + e.Message);
                                        };
		                        		break;


		                            case "DROPTARGETHANDLER":
                                        try
                                        {
                                            s.droptargethandlers.Add(ParseADropTargetHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DropTargetHandler ERR=" + e.Message);
                                        };
		                        		break;

		                            case "APPV.DROPTARGETHANDLER":
                                        try
                                        {
                                            s.droptargethandlers.Add(ParseADropTargetHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.DropTargetHandler ERR=" + e.Message);
                                        };
		                        		break;


		                            case "IMAGEHANDLER":
                                        try
                                        {
                                            s.imagehandlers.Add(ParseAnImageHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.ImageHandler ERR=" + e.Message);
                                        };
		                        		break;

		                            case "APPV.IMAGEHANDLER":
                                        try
                                        {
                                            s.imagehandlers.Add(ParseAnImageHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.ImageHandler ERR=" + e.Message);
                                        };
		                        		break;


		                            case "INFOTIPHANDLER":
                                        try
                                        {
                                            s.infotiphandlers.Add(ParseAInfoTipHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension ERR=" + e.Message);
                                        };
		                        		break;

		                            case "APPV.INFOTIPHANDLER":
                                        try
                                        {
                                            s.infotiphandlers.Add(ParseAInfoTipHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension ERR=" + e.Message);
                                        };
		                        		break;


		                            case "PROPERTYSHEETHANDLER":
                                        try
                                        {
                                            s.propertysheethandlers.Add(ParseAPropertySheetHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension ERR=" + e.Message);
                                        };
		                        		break;

		                            case "APPV.PROPERTYSHEETHANDLER":
                                        try
                                        {
                                            s.propertysheethandlers.Add(ParseAPropertySheetHandler(xS.ReadSubtree()));
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension ERR=" + e.Message);
                                        };
		                        		break;

		                            default:
                                        
                                        // Unknown subcategories, including a missing one, are
                                        // reported to Unknown4Debug, and their markup is kept as
                                        // text instead of being parsed.
                                        Unknown4Debug(xS.Name);
                                        try
                                        {
                                            // ReadInnerXmlToEndTag reads the element's markup and
                                            // leaves the reader on its end tag.
                                            string ch = ReadInnerXmlToEndTag(xS);

                                            // The inner markup is stored as one string; for
                                            // example, a Subcategory of ThumbnailHandler ends up
                                            // here with its Registration and Com children
                                            // unparsed. A read failure is logged and nothing is
                                            // added.
                                            s.unknowntypehandlers.Add(ch);
                                        }
		                                catch (Exception e)
                                        {
                                            ManifestDebugToLog(11, "AppXManifest:ShellExtension.UnknownType ERR=" + e.Message);
                                        };
                                		break;
		                        }
		                        break;

		                    default:
		                        // Elements outside any ShellExtension, other than the Extension
		                        // wrappers, are logged, and their children are still visited.
		                        Unknown4Debug(xS.Name);
                                ManifestDebugToLog(11, "AppXManifest:Extensions.ShellExtension Unknown element=" + xS.Name);
		                        break;
		                }
		                break;

		            case System.Xml.XmlNodeType.Attribute:
		                break;

	                case System.Xml.XmlNodeType.SignificantWhitespace:
		                Unknown4DebugType(xS.NodeType.ToString());
		                break;
	                case System.Xml.XmlNodeType.Whitespace:
		                break;
	                case System.Xml.XmlNodeType.EndElement:
		                break;
	                default:
		                Unknown4DebugType(xS.NodeType.ToString());
		                break;
	            }
	        }

	        // The ShellExtension is added only after the loop, so an exception thrown by Read
	        // itself would leave it out. Handler and unknown-subcategory failures are caught
	        // inside the loop and do not stop it.
	        manifest.extensions.ShellExtensions.Add(s);
        }
//======================================================
        private AppVManifest.ShellExtension_ColumnHandler ParseAColumnHandler(XmlReader xH)
        {
            // Fills one column handler from a subtree reader that starts on its ShellExtension
            // element. That wrapper is skipped, and Registration and Com children, with or without
            // the appv prefix, each go to their own parser on a nested subtree.
            AppVManifest.ShellExtension_ColumnHandler ch = new AppVManifest.ShellExtension_ColumnHandler();
            
            // The try wraps the whole loop, so a read error ends parsing silently and the handler
            // is returned with whatever was set before the error.
            try
            {
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    // If Registration appears more than once, the last one wins
                                    // because each parse overwrites ch.registration; the same
                                    // holds for Com.
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    // ParseAComObject receives a reader limited to the Com
                                    // element, so it cannot read past that element into its
                                    // siblings.
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    // Unknown elements are logged, and the loop carries on into
                                    // their children, which can still match Registration or Com.
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.ColumnHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;

        }

//======================================================
        private AppVManifest.ShellExtension_ContextMenuHandler ParseAContextMenuHandler(XmlReader xH)
        {
            // Same structure as the column handler parser, producing a
            // ShellExtension_ContextMenuHandler; its default branch logs under the
            // ContextMenuHandler label.
            AppVManifest.ShellExtension_ContextMenuHandler ch = new AppVManifest.ShellExtension_ContextMenuHandler();
            
            try
            {
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    // Registration and Com are the only recognized children.
                                    // Anything else, including text directly under the
                                    // ShellExtension element, is reported and ignored.
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.ContextMenuHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;


        }
//======================================================
        private AppVManifest.ShellExtension_DataObjectHandler ParseADataObjectHandler(XmlReader xH)
        {
            // Fills a ShellExtension_DataObjectHandler in the same way: skip the ShellExtension
            // wrapper, parse Registration and Com on nested subtrees, and return the object even
            // after an error.
            AppVManifest.ShellExtension_DataObjectHandler ch = new AppVManifest.ShellExtension_DataObjectHandler();
            
            try
            {
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    // Because of the nested subtree, ParseAShellExRegistration
                                    // starts on the Registration element itself, which it skips.
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.DataObjectHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;


        }
//======================================================
        private AppVManifest.ShellExtension_DragAndDropHandler ParseADragAndDropHandler(XmlReader xH)
        {
            // Builds a ShellExtension_DragAndDropHandler with the same wrapper skipping,
            // Registration and Com handling, and silent stop on error.
            AppVManifest.ShellExtension_DragAndDropHandler ch = new AppVManifest.ShellExtension_DragAndDropHandler();
            
            try
            {
                // The loop stops when the subtree reader reaches the end of the ShellExtension
                // element, not the end of the document.
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.DragAndDropHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;


        }

//======================================================
        private AppVManifest.ShellExtension_DropTargetHandler ParseADropTargetHandler(XmlReader xH)
        {
            // The same pattern again for drop target handlers. Each call starts a fresh object, so
            // nothing carries over between ShellExtension elements.
            AppVManifest.ShellExtension_DropTargetHandler ch = new AppVManifest.ShellExtension_DropTargetHandler();
            
            try
            {
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.DropTargetHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;

        }
//======================================================
        private AppVManifest.ShellExtension_ImageHandler ParseAnImageHandler(XmlReader xH)
        {
            // Builds a ShellExtension_ImageHandler with the same wrapper skipping, Registration
            // and Com handling, and silent stop on error as the other handler parsers.
            AppVManifest.ShellExtension_ImageHandler ch = new AppVManifest.ShellExtension_ImageHandler();
            
            try
            {
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.InfotipHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;

        }
//======================================================
        private AppVManifest.ShellExtension_InfoTipHandler ParseAInfoTipHandler(XmlReader xH)
        {
            // Info tip handlers reuse the pattern: Registration and Com are the only children
            // stored, and a later one replaces an earlier one.
            AppVManifest.ShellExtension_InfoTipHandler ch = new AppVManifest.ShellExtension_InfoTipHandler();
            
            try
            {
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.InfotipHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;

        }
//======================================================
        private AppVManifest.ShellExtension_PropertySheetHandler ParseAPropertySheetHandler(XmlReader xH)
        {
            // Property sheet handlers are parsed the same way, and the returned object goes into
            // propertysheethandlers in ParseAShellExtension.
            AppVManifest.ShellExtension_PropertySheetHandler ch = new AppVManifest.ShellExtension_PropertySheetHandler();
            
            try
            {
                while (xH.Read())
                {
                    switch (xH.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xH.Name.ToUpper())
                            {
                                case "SHELLEXTENSION":
                                    break;

                                case "APPV:SHELLEXTENSION":
                                    break;

                                case "REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;
                                case "APPV:REGISTRATION":
                                    ch.registration = ParseAShellExRegistration(xH.ReadSubtree());
                                    break;

                                case "COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;
                                case "APPV:COM":
                                    ch.com = ParseAComObject(xH.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xH.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.PropertySheetHandler Unknown element=" + xH.Name);
                                    break;
                            }
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;

                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                        case System.Xml.XmlNodeType.Whitespace:
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xH.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return ch;

        }

//======================================================
        private AppVManifest.ShellExtension_Registration ParseAShellExRegistration(XmlReader xR)
        {
            // Reads one Registration element. The Registration wrapper itself is skipped, and each
            // ShellExtensionHandler child is parsed on its own subtree into er.handler, so only
            // the last handler is kept when there are several.
            AppVManifest.ShellExtension_Registration er = new AppVManifest.ShellExtension_Registration();
            
            try
            {
                // Errors end the loop through the empty catch, and the partly filled registration
                // is returned, so a read error gives the caller an object rather than an
                // exception.
                while (xR.Read())
                {
                    switch (xR.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xR.Name.ToUpper())
                            {
                                case "REGISTRATION":
                                    break;

                                case "APPV:REGISTRATION":
                                    break;

                                case "SHELLEXTENSIONHANDLER":
                                    er.handler = ParseAShellExRegHandler(xR.ReadSubtree());
                                    break;
                                case "APPV:SHELLEXTENSIONHANDLER":
                                    er.handler = ParseAShellExRegHandler(xR.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xR.Name);
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.Registration Unknown element=" + xR.Name);
                                    break;
                            }
                            break;

                        case XmlNodeType.Attribute:
                            break;

                        case XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xR.NodeType.ToString());
                            break;
                        case XmlNodeType.Whitespace:
                            break;
                        case XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xR.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            return er;
        }

//======================================================
        private AppVManifest.ShellExtension_Handler ParseAShellExRegHandler(XmlReader xR)
        {

	        // Builds one ShellExtension_Handler from a ShellExtensionHandler subtree. ClassId text
	        // and a Classes subtree, each with or without the appv prefix, are the only children
	        // stored.
	        AppVManifest.ShellExtension_Handler eh = new AppVManifest.ShellExtension_Handler();
	        
            try
            {
                while (xR.Read())
                {
                    switch (xR.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xR.Name.ToUpper())
                            {
                                case "SHELLEXTENSIONHANDLER":
                                    break;

                                case "APPV:SHELLEXTENSIONHANDLER":
                                    break;

                                case "CLASSID":
                                    // ReadElementContentToEndTag needs a text-only element and
                                    // throws on child elements. That exception ends this handler's
                                    // parsing through the catch below.
                                    eh.classid = ReadElementContentToEndTag(xR);
                                    break;

                                case "APPV:CLASSID":
                                    // The prefixed ClassId is read the same way and likewise
                                    // overwrites any earlier value.
                                    eh.classid = ReadElementContentToEndTag(xR);
                                    break;

                                case "CLASSES":
                                    // Classes goes to ParseAShellExHandlerClasses on a nested
                                    // subtree, so that reader cannot go past the Classes end tag.
                                    eh.classes = ParseAShellExHandlerClasses(xR.ReadSubtree());
                                    break;
                                case "APPV:CLASSES":
                                    eh.classes = ParseAShellExHandlerClasses(xR.ReadSubtree());
                                    break;

                                default:
                                    Unknown4Debug(xR.Name);
                                    // Other children are logged under the Registration label, and
                                    // their descendants are still visited by this loop.
                                    ManifestDebugToLog(11, "AppXManifest:Extensions.Registration Unknown element=" + xR.Name);
                                    break;
                            }
                            break;

                        case XmlNodeType.Attribute:
                            break;

                        case XmlNodeType.SignificantWhitespace:
                            Unknown4DebugType(xR.NodeType.ToString());
                            break;
                        case XmlNodeType.Whitespace:
                            break;
                        case XmlNodeType.EndElement:
                            break;
                        default:
                            Unknown4DebugType(xR.NodeType.ToString());
                            break;
                    }
                }
            }
            catch { };

            // The handler is returned even if the loop stopped early; a missing ClassId or Classes
            // leaves that field as the constructor set it.
            return eh;
        }

//======================================================
    }
}
