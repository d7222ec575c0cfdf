/*
 * Parses the COM verb, aspect, category and full-page parts and the application-capabilities part
 * of an App-V manifest from an XmlReader into AppVManifest objects. Each method walks one element
 * with its own Read loop and matches element names case-insensitively, with or without the "appv:"
 * prefix. It fills one result object or list. A child element with structure of its own is handed
 * to a deeper method through ReadSubtree, so that method's loop is confined to that one element
 * while the caller's loop carries on with the siblings. A failure in any single field or item is
 * caught and logged at level 10 and parsing continues, so results can come back partly filled;
 * ParseAnApplicationCapabilities is the only method here that stores its result on the manifest
 * field instead of returning it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;



namespace LookAtAppVFile
{
    public partial class AppXManifest
    {
        /// <summary>
        /// Builds one ComVerb from the reader's subtree, setting Index and Value from child
        /// elements of those names. It never returns null: an empty subtree, or one with no
        /// matching children, still yields a new ComVerb whose fields this method has not touched.
        /// If Index or Value appears twice, the later element overwrites the earlier one.
        /// </summary>
        private AppVManifest.ComVerb ParseAComVerb(System.Xml.XmlReader xC)
        {
            AppVManifest.ComVerb comverb = new AppVManifest.ComVerb();

            // Read returns false at the end of the reader's input; for a reader from ReadSubtree
            // that is the end of the one element, so the loop cannot run on into sibling nodes.
            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        // Upper-casing the name makes the match case-insensitive: "appv:Index",
                        // "AppV:INDEX" and "index" all reach the INDEX case, while any other
                        // prefix, such as "x:Index", falls through to default.
                        switch (xC.Name.ToUpper())
                        {
                            // The subtree's first Read lands on the element itself, so its own
                            // name must be passed over here; the loop then descends into its
                            // children on the next Read.
                            case "VERB":
                            case "APPV:VERB":
                                //Not sure what verb is for under VerbList
                                break;

                            case "INDEX":
                            case "APPV:INDEX":
                                // ReadElementContentToEndTag leaves the reader on the end tag, so
                                // the loop's next Read lands on the node right after this element.
                                // Every other field read in this file follows the same pattern.
                                try { comverb.Index = ReadElementContentToEndTag(xC); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.Verb.Index ERR=" + ex.Message); }
                                break;

                            case "VALUE":
                            case "APPV:VALUE":
                                try { comverb.Value = ReadElementContentToEndTag(xC); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.Verb.Value ERR=" + ex.Message); }
                                break;

                            // Unknown elements are reported but not skipped, so the following
                            // Reads walk into their children, and each nested element is matched
                            // and reported in turn.
                            default:

                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.Verb Unknown element=" + xC.Name);
                                break;
                        }
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Whitespace:
                        break;

                    case XmlNodeType.EndElement:
                        break;



                    // Nodes the cases above do not name, such as text that no field read consumed,
                    // or XML comments, are reported by node type; text directly inside a Verb
                    // element would end up here.
                    default:
                        Unknown4DebugType(xC.NodeType.ToString());
                        break;
                }

            }
            // Returned even when every field read failed; such failures show only in the level 10
            // log lines.
            return comverb;
        }

        /// <summary>
        /// Collects one ComAspect per Aspect element, in document order, and returns an empty list
        /// rather than null when none are present. Each Aspect is parsed by ParseAComAspect through
        /// its own subtree reader, so that method's loop ends with the Aspect element and this loop
        /// resumes with the next sibling.
        /// </summary>
        private List<AppVManifest.ComAspect> ParseComAspectLists(System.Xml.XmlReader xC)
        {
            List<AppVManifest.ComAspect> comaspectlist = new List<AppVManifest.ComAspect>();

            while (xC.Read())
            {
                // Declared inside the loop only so the Aspect case has somewhere to hold the
                // parsed result before adding it.
                AppVManifest.ComAspect comaspect;


                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            // The AspectList wrapper itself carries nothing to store; passing over
                            // it lets the loop reach its Aspect children.
                            case "ASPECTLIST":
                            case "APPV:ASPECTLIST":
                                break;

                            case "ASPECT":
                            case "APPV:ASPECT":
                                // ParseAComAspect catches its own per-field errors, so this catch
                                // takes any other failure in parsing or adding the Aspect; that
                                // Aspect is then left out and the remaining siblings are still
                                // parsed.
                                try
                                {
                                    comaspect = ParseAComAspect(xC.ReadSubtree());
                                    if (comaspect != null)
                                    {
                                        comaspectlist.Add(comaspect);
                                    }
                                }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.x.AspectList.Aspect ERR=" + ex.Message); }
                                break;


                            // An unexpected child of the list is logged at level 11 and then read
                            // through rather than skipped, so its descendants are matched on the
                            // following Reads.
                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.x.AspectList Unknown element=" + xC.Name);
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
            return comaspectlist;
        }

        /// <summary>
        /// Fills one ComAspect from AspectValue and OleMisc children. For example, an Aspect
        /// holding AspectValue 1 and OleMisc 2 is read as: the first Read lands on Aspect and
        /// passes over it, the next sets aspectvalue from 1, and a later one sets olemisc from 2. A
        /// missing child leaves its field as the constructor set it.
        /// </summary>
        private AppVManifest.ComAspect ParseAComAspect(System.Xml.XmlReader xC)
        {
            AppVManifest.ComAspect comaspect = new AppVManifest.ComAspect();

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            case "ASPECT":
                            case "APPV:ASPECT":
                                break;

                            case "ASPECTVALUE":
                            case "APPV:ASPECTVALUE":
                                // A failed read is logged and the field keeps its prior value; the
                                // loop goes on with whatever node the reader is on.
                                try { comaspect.aspectvalue = ReadElementContentToEndTag(xC); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.x.AspectList.Aspect.AspectValue ERR=" + ex.Message); }
                                break;

                            case "OLEMISC":
                            case "APPV:OLEMISC":
                                try { comaspect.olemisc = ReadElementContentToEndTag(xC); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.x.AspectList.Aspect.OleMisc ERR=" + ex.Message); }
                                break;


                            default:

                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.x.AspectList.Aspect Unknown element=" + xC.Name);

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
            return comaspect;
        }

        /// <summary>
        /// Collects one ComImplementedCategory per Category element, in document order, and returns
        /// an empty list when there are none.
        /// </summary>
        private List<AppVManifest.ComImplementedCategory> ParseComXImplementedCategories(System.Xml.XmlReader xC)
        {
            List<AppVManifest.ComImplementedCategory> comimplementedcategories = new List<AppVManifest.ComImplementedCategory>();

            while (xC.Read())
            {
               

                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            case "IMPLEMENTEDCATEGORIES":
                            case "APPV:IMPLEMENTEDCATEGORIES":
                                break;

                            // Each Category goes to ParseAComImplementedCategory on its own
                            // subtree reader, so its Id and Name children cannot be confused with
                            // those of a neighbouring Category.
                            case "CATEGORY":
                            case "APPV:CATEGORY":
                                try
                                {
                                    AppVManifest.ComImplementedCategory comimplementedcategory = ParseAComImplementedCategory(xC.ReadSubtree());
                                    if (comimplementedcategory != null)
                                    {
                                        comimplementedcategories.Add(comimplementedcategory);
                                    }
                                }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.X.ImplementedCategory ERR=" + ex.Message); }
                                // A failure here drops just this Category; categories already
                                // added stay in the list.
                                break;


                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.ImplementedCategories Unknown element=" + xC.Name);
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
            return comimplementedcategories;
        }

        /// <summary>
        /// Builds one ComEnableFullPage whose extensions list gains one entry per Extension child,
        /// in document order. Entries are added straight onto the object's own list, so this relies
        /// on ComEnableFullPage creating that list; if the list were missing, each Add would throw
        /// and be logged at level 10 and that Extension dropped.
        /// </summary>
        private AppVManifest.ComEnableFullPage ParseComXEnableFullPage(System.Xml.XmlReader xC)
        {
            AppVManifest.ComEnableFullPage comenablefullpage = new AppVManifest.ComEnableFullPage();


            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            // Here EXTENSION is the child being collected, not a wrapper, unlike
                            // in ParseAnApplicationCapabilities where an Extension element is
                            // passed over.
                            case "ENABLEFULLPAGE":
                            case "APPV:ENABLEFULLPAGE":
                                break;

                            case "EXTENSION":
                            case "APPV:EXTENSION":
                                try
                                {
                                    // Parsed on its own subtree reader so the Name and Desc
                                    // children of one Extension stay with that Extension.
                                    AppVManifest.CommFullPageExtension cfpextension = ParseAComEnableFullPageExtension(xC.ReadSubtree());
                                    if (cfpextension != null)
                                    {
                                        comenablefullpage.extensions.Add(cfpextension);
                                    }
                                }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.X.EnableFullPage ERR=" + ex.Message); }
                                break;


                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.EnableFullPage Unknown element=" + xC.Name);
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
            return comenablefullpage;
        }

        /// <summary>
        /// Fills one full-page extension entry from Name and Desc children; Name is read as inner
        /// markup, and Desc is not read at all.
        /// </summary>
        private AppVManifest.CommFullPageExtension ParseAComEnableFullPageExtension(System.Xml.XmlReader xC)
        {
            AppVManifest.CommFullPageExtension extension = new AppVManifest.CommFullPageExtension();

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            case "EXTENSION":
                            case "APPV:EXTENSION":
                                break;

                            case "NAME":
                            case "APPV:NAME":
                                // ReadInnerXml returns the element's content as raw markup, so
                                // entities and any child tags come back unchanged rather than as
                                // decoded text. It leaves the reader on the end tag.
                                try { extension.Name = ReadInnerXmlToEndTag(xC); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.X.EnableFullPageExtension ERR=" + ex.Message); }
                                break;

                            case "DESC":
                            case "APPV:DESC":
                                // Desc is cleared instead of read, so the reader stays on the Desc
                                // start tag and the following Read visits its text node, which
                                // then reaches the default node-type case and is reported.
                                extension.Desc = "";
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.X.EnableFullPageExtension Unknown element=" + xC.Name);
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
            return extension;
        }

        /// <summary>
        /// Fills one ComImplementedCategory from Id and Name children; a repeated child overwrites
        /// the earlier value, and a missing one leaves its field unset by this method.
        /// </summary>
        private AppVManifest.ComImplementedCategory ParseAComImplementedCategory(System.Xml.XmlReader xC)
        {
            AppVManifest.ComImplementedCategory comcategory = new AppVManifest.ComImplementedCategory();

            while (xC.Read())
            {
                switch (xC.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xC.Name.ToUpper())
                        {
                            case "CATEGORY":
                            case "APPV:CATEGORY":
                                break;

                            case "ID":
                            case "APPV:ID":
                                // Both fields use the same read helper, so id is stored in the
                                // form that helper returns.
                                try { comcategory.id = ReadElementContentToEndTag(xC); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.x.ImplementedCategories.Category.Id ERR=" + ex.Message); }
                                break;

                            case "NAME":
                            case "APPV:NAME":
                                try { comcategory.name = ReadElementContentToEndTag(xC); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:COM.x.ImplementedCarigories.Category.Name ERR=" + ex.Message); }
                                break;

                            default:
                                Unknown4Debug(xC.Name);
                                ManifestDebugToLog(11, "AppXManifest:COM.x.AspectList.Aspect Unknown element=" + xC.Name);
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
            return comcategory;
        }

        /// <summary>
        /// Parses one application-capabilities block into a new ApplicationCapabilities holding at
        /// most one Reference and one CapabilityGroup, then appends it to the manifest's
        /// ApplicationCapabilitiesList. It returns nothing, so the manifest field must already hold
        /// an extensions object with that list before this runs.
        /// </summary>
        private void ParseAnApplicationCapabilities(System.Xml.XmlReader xF)
        {
            AppVManifest.ApplicationCapabilities applicationcapabilities = new AppVManifest.ApplicationCapabilities();
             

            while (xF.Read())
            {

                switch (xF.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xF.Name.ToUpper())
                        {
                            // Both the Extension and the ApplicationCapabilities names are passed
                            // over, so the reader may start on either wrapper and the loop still
                            // descends to Reference and CapabilityGroup.
                            case "EXTENSION":
                            case "APPV:EXTENSION":
                                break;


                            case "APPLICATIONCAPABILITIES":
                            case "APPV:APPLICATIONCAPABILITIES":
                                break;

                              
                            case "REFERENCE":
                            case "APPV:REFERENCE":
                                // A second Reference element would replace the first; only the
                                // last one parsed is kept.
                                try { applicationcapabilities.reference = ParseAnAcReference(xF.ReadSubtree()); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Reference ERR=" + ex.Message); }
                                break;

                            case "CAPABILITYGROUP":
                            case "APPV:CAPABILITYGROUP":
                                // Same rule as Reference: a later CapabilityGroup replaces an
                                // earlier one instead of being merged with it.
                                try { applicationcapabilities.capabilitygroup = ParseAnACCapabilityGroup(xF.ReadSubtree()); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.CapabilityGroup ERR=" + ex.Message); }
                                break;


                            default:
                                Unknown4Debug(xF.Name);
                                ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities Unknown element=" + xF.Name);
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
                        Unknown4DebugType(xF.NodeType.ToString());
                        break;
                }

            }
            // The append happens once per call after the loop, even when no child matched or every
            // child failed, so each call adds exactly one entry, possibly with its reference and
            // capabilitygroup left as the constructor set them.
            manifest.extensions.ApplicationCapabilitiesList.Add(applicationcapabilities);
            
        }

        /// <summary>
        /// Fills a reference with name and path from child elements; with Name and Path both
        /// present, two Reads past the wrapper set both fields, and a repeated child keeps only its
        /// last value.
        /// </summary>
        private AppVManifest.ApplicationCabilitiesReference ParseAnAcReference(System.Xml.XmlReader xA)
        {
            AppVManifest.ApplicationCabilitiesReference acreference = new AppVManifest.ApplicationCabilitiesReference();

            while (xA.Read())
            {
                switch (xA.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xA.Name.ToUpper())
                        {
                            case "REFERENCE":
                            case "APPV:REFERENCE":
                                break;

                            case "NAME":
                            case "APPV:NAME":
                                try { acreference.name = ReadElementContentToEndTag(xA); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Reference.Name ERR=" + ex.Message); }
                                break;

                            case "PATH":
                            case "APPV:PATH":
                                try { acreference.path = ReadElementContentToEndTag(xA); }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Reference.path ERR=" + ex.Message); }
                                break;


                            default:
                                Unknown4Debug(xA.Name);
                                ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities.Reference Unknown element=" + xA.Name);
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
                        Unknown4DebugType(xA.NodeType.ToString());
                        break;
                }

            }
            return acreference;
        }

        /// <summary>
        /// Builds one capability group whose two lists receive one ApplicationCapability per
        /// Capabilities or CapabilitiesWow64 child, in document order. Both child kinds go through
        /// the same parser; only the element name decides which list an entry lands in.
        /// </summary>
        private AppVManifest.ApplicationCapabilitiesGroup ParseAnACCapabilityGroup(System.Xml.XmlReader xA)
        {
            AppVManifest.ApplicationCapabilitiesGroup acapabilitygroup = new AppVManifest.ApplicationCapabilitiesGroup();

            while (xA.Read())
            {
                switch (xA.NodeType)
                {
                    case XmlNodeType.Element:

                        switch (xA.Name.ToUpper())
                        {
                            case "CAPABILITYGROUP":
                            case "APPV:CAPABILITYGROUP":
                                break;

                            // Each Capabilities element adds its own entry, so two such elements
                            // give a two-entry capabilitieslist rather than one merged capability.
                            case "CAPABILITIES":
                            case "APPV:CAPABILITIES":
                                try
                                {
                                    AppVManifest.ApplicationCapability ac = ParseAnACCapabilities(xA.ReadSubtree());
                                    // Added without a null check; ParseAnACCapabilities always
                                    // returns a new object, so an entry is added even when every
                                    // field inside failed to parse.
                                    acapabilitygroup.capabilitieslist.Add(ac);
                                }
                                catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.Name ERR=" + ex.Message); }
                                break;

                            case "CAPABILITIESWOW64":
                            case "APPV:CAPABILITIESWOW64":
                                 try
                                {
                                    AppVManifest.ApplicationCapability ac = ParseAnACCapabilities(xA.ReadSubtree());
                                    // The Wow64 entries are kept apart from the others solely by
                                    // being added to capabilitieslistWow64.
                                    acapabilitygroup.capabilitieslistWow64.Add(ac);
                                }
                                 catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.Name ERR=" + ex.Message); }
                                break;



                            default:
                                Unknown4Debug(xA.Name);
                                ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities Unknown element=" + xA.Name);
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
                        Unknown4DebugType(xA.NodeType.ToString());
                        break;
                }

            }
            return acapabilitygroup;
        }

        /// <summary>
        /// Fills one ApplicationCapability from Name, Description and EmailSoftwareClient text and
        /// from three association lists. Each list element is parsed by its own list method on a
        /// subtree reader, and the returned items are appended to the lists on the capability, so
        /// repeated list elements accumulate instead of replacing one another.
        /// </summary>
        private AppVManifest.ApplicationCapability ParseAnACCapabilities(System.Xml.XmlReader xA)
            {
                AppVManifest.ApplicationCapability acapability = new AppVManifest.ApplicationCapability();

                while (xA.Read())
                {
                    switch (xA.NodeType)
                    {
                        case XmlNodeType.Element:

                            switch (xA.Name.ToUpper())
                            {
                                // Both wrapper names must be passed over here because the
                                // capability-group parser sends Capabilities and CapabilitiesWow64
                                // subtrees to this same method.
                                case "CAPABILITIES":
                                case "APPV:CAPABILITIES":
                                break;

                                case "CAPABILITIESWOW64":
                                case "APPV:CAPABILITIESWOW64":
                                break;

                                case "NAME":
                                case "APPV:NAME":
                                    try { acapability.name = ReadElementContentToEndTag(xA); }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.Name ERR=" + ex.Message); }
                                    break;

                                case "DESCRIPTION":
                                case "APPV:DESCRIPTION":
                                    // The value is stored in the field named descrption.
                                    try { acapability.descrption = ReadElementContentToEndTag(xA); }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.Description ERR=" + ex.Message); }
                                    break;

                                    
                                case "EMAILSOFTWARECLIENT":
                                case "APPV:EMAILSOFTWARECLIENT":
                                    try { acapability.emailsoftwareclient = ReadElementContentToEndTag(xA); }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.EmailSoftwareClient ERR=" + ex.Message); }
                                    break;

                                  
                                // Two FileAssociationList elements in one capability yield a
                                // single combined list: for example, a first list of 2
                                // associations and a second of 1 give 3 entries, in document
                                // order.
                                case "FILEASSOCIATIONLIST":
                                case "APPV:FILEASSOCIATIONLIST":
                                    try
                                    {
                                        // Items are copied only after the whole list method
                                        // returns, so if it throws past its own per-item catches,
                                        // none of that list's items are added, while earlier
                                        // lists' items stay.
                                        List<AppVManifest.ACFileAssociation> fal = ParseACFileAssociationList(xA.ReadSubtree());
                                        foreach (AppVManifest.ACFileAssociation ac in fal)
                                        {
                                            acapability.FileAssociationList.Add(ac);
                                        }
                                    }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.FileAssociationList ERR=" + ex.Message); }
                                    break;


                                case "MIMEASSOCIATIONLIST":
                                case "APPV:MIMEASSOCIATIONLIST":
                                     try
                                     {
                                         // Same merge rule as file associations: each
                                         // MimeAssociationList element's items are appended after
                                         // the whole list has been parsed.
                                         List<AppVManifest.ACMimeAssociation> mlist = ParseACMimeAssociationList(xA.ReadSubtree());
                                         foreach (AppVManifest.ACMimeAssociation ml in mlist)
                                         {
                                             acapability.MimeAssociationList.Add(ml);
                                         }
                                     }
                                     catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.MimeAssociationList ERR=" + ex.Message); }
                                     break;

                                case "URLASSOCIATIONLIST":
                                case "APPV:URLASSOCIATIONLIST":
                                    try
                                    {
                                        // Url association lists follow the same pattern, appending
                                        // onto UrlAssociationList in document order.
                                        List<AppVManifest.ACUrlAssociation> uals = ParseACUrlAssociationList(xA.ReadSubtree());
                                        foreach (AppVManifest.ACUrlAssociation a in uals)
                                        {
                                           acapability.UrlAssociationList.Add(a);
                                        }
                                    }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.Capabilities.UrlAssociationList ERR=" + ex.Message); }
                                    break;

                                default:
                                    Unknown4Debug(xA.Name);
                                    ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities.Capabilities Unknown element=" + xA.Name);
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
                            Unknown4DebugType(xA.NodeType.ToString());
                            break;
                    }

                }
                return acapability;
            }

	        /// <summary>
	        /// Collects one ACFileAssociation per FileAssociation element and returns an empty list
	        /// when there are none. For a list holding one FileAssociation with Extension and
	        /// ProgId, the first Read passes over the list wrapper, the second lands on
	        /// FileAssociation and hands its subtree to ParseACFileAssociation, which sets both
	        /// fields; the list then holds one entry.
	        /// </summary>
	        private List<AppVManifest.ACFileAssociation> ParseACFileAssociationList(System.Xml.XmlReader xA)
            {
                List<AppVManifest.ACFileAssociation> fal = new List<AppVManifest.ACFileAssociation>();

                while (xA.Read())
                {

                    switch (xA.NodeType)
                    {
                        case XmlNodeType.Element:

                            switch (xA.Name.ToUpper())
                            {
                                case "FILEASSOCIATIONLIST":
                                case "APPV:FILEASSOCIATIONLIST":
                                    break;

                                case "FILEASSOCIATION":
                                case "APPV:FILEASSOCIATION":
                                    try
                                    {
                                        // The subtree reader limits ParseACFileAssociation to this
                                        // one element, so its loop stops at the element's end and
                                        // the next sibling is handled here.
                                        AppVManifest.ACFileAssociation fa = ParseACFileAssociation(xA.ReadSubtree());
                                        if (fa != null)
                                        {
                                            fal.Add(fa);
                                        }
                                    }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.FileAssociation ERR=" + ex.Message); }
                                    // A failing association is logged and left out; the list keeps
                                    // those parsed before and after it.
                                    break;


                                default:
                                    Unknown4Debug(xA.Name);
                                    ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities.FileAssociations Unknown element=" + xA.Name);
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
                            Unknown4DebugType(xA.NodeType.ToString());
                            break;
                    }

                }
                return fal;

            }

	        /// <summary>
	        /// Fills one ACFileAssociation from Extension and ProgId children; either may be
	        /// absent, leaving that field as the constructor set it, and a repeated child
	        /// overwrites the earlier value.
	        /// </summary>
	        private AppVManifest.ACFileAssociation ParseACFileAssociation(System.Xml.XmlReader xA)
            {
                AppVManifest.ACFileAssociation fa = new AppVManifest.ACFileAssociation();

                while (xA.Read())
                {
                    switch (xA.NodeType)
                    {
                        case XmlNodeType.Element:

                            switch (xA.Name.ToUpper())
                            {
                                case "FILEASSOCIATION":
                                case "APPV:FILEASSOCIATION":
                                break;

                                // EXTENSION here names the file-extension text of the association,
                                // not the Extension wrapper that ParseAnApplicationCapabilities
                                // passes over.
                                case "EXTENSION":
                                case "APPV:EXTENSION":
                                    try { fa.extension = ReadElementContentToEndTag(xA); }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.FileAssociation.Extension ERR=" + ex.Message); }
                                    break;

                                case "PROGID":
                                case "APPV:PROGID":
                                    try { fa.progid = ReadElementContentToEndTag(xA); }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.FileAssociation.Progid ERR=" + ex.Message); }
                                    break;


                                default:
                                    Unknown4Debug(xA.Name);
                                    ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities.FileAssociation Unknown element=" + xA.Name);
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
                            Unknown4DebugType(xA.NodeType.ToString());
                            break;
                    }

                }
                return fa;
            }

	        /// <summary>
	        /// Collects one ACMimeAssociation per MimeAssociation element, in document order; the
	        /// result is never null and is empty when no such element is present.
	        /// </summary>
	        private List<AppVManifest.ACMimeAssociation> ParseACMimeAssociationList(System.Xml.XmlReader xA)
            {
                List<AppVManifest.ACMimeAssociation> al = new List<AppVManifest.ACMimeAssociation>();

                while (xA.Read())
                {

                    switch (xA.NodeType)
                    {
                        case XmlNodeType.Element:

                            switch (xA.Name.ToUpper())
                            {
                                case "MIMEASSOCIATIONLIST":
                                case "APPV:MIMEASSOCIATIONLIST":
                                    break;

                                case "MIMEASSOCIATION":
                                case "APPV:MIMEASSOCIATION":
                                    try
                                    {
                                        // Parsed on its own subtree reader so each association's
                                        // Type and ProgId are read only from inside that
                                        // association.
                                        AppVManifest.ACMimeAssociation ma = ParseACMimeAssociation(xA.ReadSubtree());
                                        if (ma != null)
                                        {
                                            al.Add(ma);
                                        }
                                    }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.MimeAssociation ERR=" + ex.Message); }
                                    break;


                                default:
                                    Unknown4Debug(xA.Name);
                                    ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities.MimeAssociations Unknown element=" + xA.Name);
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
                            Unknown4DebugType(xA.NodeType.ToString());
                            break;
                    }

                }
                return al;
            }

	        /// <summary>
	        /// Fills one ACMimeAssociation from Type and ProgId children; repeated children
	        /// overwrite earlier values and missing ones leave their fields untouched by this
	        /// method.
	        /// </summary>
	        private AppVManifest.ACMimeAssociation ParseACMimeAssociation(System.Xml.XmlReader xA)
            {
                AppVManifest.ACMimeAssociation ma = new AppVManifest.ACMimeAssociation();

                while (xA.Read())
                {
                    switch (xA.NodeType)
                    {
                        case XmlNodeType.Element:

                            switch (xA.Name.ToUpper())
                            {
                                case "MIMEASSOCIATION":
                                case "APPV:MIMEASSOCIATION":
                                break;


                                case "TYPE":
                                case "APPV:TYPE":
                                    try { ma.type = ReadElementContentToEndTag(xA); }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.MimeAssociation.Type ERR=" + ex.Message); }
                                    break;

                                case "PROGID":
                                case "APPV:PROGID":
                                    try { ma.progid = ReadElementContentToEndTag(xA); }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.MimeAssociation.Progid ERR=" + ex.Message); }
                                    break;


                                default:
                                    Unknown4Debug(xA.Name);
                                    ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities.MimeAssociation Unknown element=" + xA.Name);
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
                            Unknown4DebugType(xA.NodeType.ToString());
                            break;
                    }

                }
                return ma;
            }

	        /// <summary>
	        /// Collects the UrlAssociation elements of a list in document order, adding each parsed
	        /// result only when it is not null, and returns an empty list when there are none.
	        /// </summary>
	        private List<AppVManifest.ACUrlAssociation> ParseACUrlAssociationList(System.Xml.XmlReader xA)
            {
                List<AppVManifest.ACUrlAssociation> al = new List<AppVManifest.ACUrlAssociation>();

                while (xA.Read())
                {

                    switch (xA.NodeType)
                    {
                        case XmlNodeType.Element:

                            switch (xA.Name.ToUpper())
                            {
                                case "URLASSOCIATIONLIST":
                                case "APPV:URLASSOCIATIONLIST":
                                break;

                                case "URLASSOCIATION":
                                case "APPV:URLASSOCIATION":
                                    try
                                    {
                                        // Each UrlAssociation gets its own subtree reader, so
                                        // parsing it cannot consume the sibling associations that
                                        // this loop still has to visit.
                                        AppVManifest.ACUrlAssociation ua = ParseACUrlAssociation(xA.ReadSubtree());
                                        if (ua != null)
                                        {
                                            al.Add(ua);
                                        }
                                    }
                                    catch (Exception ex) { ManifestDebugToLog(10, "AppXManifest:ApplicationCapabilities.UrlAssociation ERR=" + ex.Message); }
                                    // A failure here drops only this association; the others in
                                    // the list are still collected.
                                    break;


                                default:
                                    Unknown4Debug(xA.Name);
                                    ManifestDebugToLog(11, "AppXManifest:ApplicationCapabilities.UrlAssociations Unknown element=" + xA.Name);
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
                            Unknown4DebugType(xA.NodeType.ToString());
                            break;
                    }

                }
                return al;
            }
    }


}
